/*
 * Holds one point of a growth curve: a day number with a female and a male weight, each raising a
 * change notification when it is set to a new value.
 */
using DynamicData.Binding;
using MahApps.Metro.Controls;
using ReactiveUI;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Timers;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

/// <summary>
/// FlockViewModel hooks PropertyChanged on these points to detect edits, so any setter change here,
/// Day included, reruns its comparison.
/// </summary>
public class CurvePointViewModel : ReactiveObject
{
    private ushort day;
    private double femaleWeight;
    private double maleWeight;

    public ushort Day
    {
        get => day;
        set => this.RaiseAndSetIfChanged(ref day, value);
    }

    public double FemaleWeight
    {
        get => femaleWeight;
        set => this.RaiseAndSetIfChanged(ref femaleWeight, value);
    }

    public double MaleWeight
    {
        get => maleWeight;
        set => this.RaiseAndSetIfChanged(ref maleWeight, value);
    }
}
