/*
 * Models one flock's settings and tracks edits to its chosen growth curve. Each non-null
 * SelectedCurve passes through a reactive pipeline that clears IsCurveChanged, hooks the points of
 * editable curves and stores a point-by-point copy as OriginCurve. Later point edits compare the
 * live points with that copy and set IsCurveChanged. SaveCurveChanges makes the current values the
 * new baseline, and DeepClone builds a separate instance with copied settings and curve.
 */
using DynamicData.Binding;
using MahApps.Metro.Controls;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Timers;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

public class CurveViewModel : ReactiveObject
{
    public CurveViewModel(bool isEditable = false)
    {
        IsEditable = isEditable;
    }

    public ObservableCollectionExtended<CurvePointViewModel> Points { get; } = new();

    private string name;

    public string Name
    {
        get => name;
        set => this.RaiseAndSetIfChanged(ref name, value);
    }

    public bool IsEditable { get; }
}

public class FlockViewModel : BaseViewModel, IChangable<FlockViewModel>, ICloneable
{
    public FlockViewModel()
    {
        // Defaults for a new flock; WeightFrom stays 0 and both flags stay false.
        WeightTo = 23;
        InitialWeightFemale = 30;
        InitialWeightMale = 30;

        // Runs on each non-null SelectedCurve assignment in this order: Do resets the flag and
        // hooks the points, then Select builds the baseline copy. Only points present at that
        // moment are hooked. Non-editable curves still get a baseline but no handlers.
        originCurve = this.WhenAnyValue(x => x.SelectedCurve)
            .Where(x => x is not null)
            .Do
            (
                i =>
                {
                    IsCurveChanged = false;
                    if (!i.IsEditable)
                    {
                        return;
                    }

                    foreach (var p in i.Points)
                    {
                        p.PropertyChanged += Point_PropertyChanged;
                    }
                }
            )
            .Select
            (
                s =>
                {
                    // The copy holds new point objects, so edits on the selected points leave this
                    // baseline untouched.
                    var curve = new CurveViewModel(true) { Name = s.Name };
                    foreach (var p in s.Points)
                    {
                        curve.Points.Add
                        (
                            new CurvePointViewModel
                            {
                                Day = p.Day,
                                FemaleWeight = p.FemaleWeight,
                                MaleWeight = p.MaleWeight,
                            }
                        );
                    }

                    return curve;
                }
            )
            .ToProperty(this, x => x.OriginCurve);

        // The toggle commands below copy IsOn from the ToggleSwitch passed as the command
        // parameter.
        SelectCurveCommand = ReactiveCommand.CreateFromTask(async () => await ShowDialogAsync("SelectGrowthCurveDialog").ConfigureAwait(false));
        UseBothGendersCommand = ReactiveCommand.Create<ToggleSwitch>(o => UseBothGenders = o.IsOn);
        UseGrowthCurvesCommand = ReactiveCommand.Create<ToggleSwitch>(o => UseGrowthCurves = o.IsOn);
    }

    private CurveViewModel selectedCurve;

    private double initialWeightFemale;

    private double initialWeightMale;

    private bool isCurveChanged;

    private readonly ObservableAsPropertyHelper<CurveViewModel> originCurve;

    private byte id;

    public byte Id
    {
        get => id;
        set => this.RaiseAndSetIfChanged(ref id, value);
    }

    private string name;

    public string Name
    {
        get => name;
        set => this.RaiseAndSetIfChanged(ref name, value);
    }

    private bool useBothGenders;

    public bool UseBothGenders
    {
        get => useBothGenders;
        set => this.RaiseAndSetIfChanged(ref useBothGenders, value);
    }

    private bool useGrowthCurves;

    public bool UseGrowthCurves
    {
        get => useGrowthCurves;
        set => this.RaiseAndSetIfChanged(ref useGrowthCurves, value);
    }

    private byte weightFrom;

    public byte WeightFrom
    {
        get => weightFrom;
        set => this.RaiseAndSetIfChanged(ref weightFrom, value);
    }

    private byte weightTo;

    public byte WeightTo
    {
        get => weightTo;
        set => this.RaiseAndSetIfChanged(ref weightTo, value);
    }

    public double InitialWeightMale
    {
        get => initialWeightMale;
        set => this.RaiseAndSetIfChanged(ref initialWeightMale, value);
    }

    public double InitialWeightFemale
    {
        get => initialWeightFemale;
        set => this.RaiseAndSetIfChanged(ref initialWeightFemale, value);
    }

    public CurveViewModel SelectedCurve
    {
        get => selectedCurve;
        set
        {
            // Unhooks the old curve's points before the swap so a curve no longer selected stops
            // updating IsCurveChanged. Reassigning the same instance keeps its handlers, and
            // RaiseAndSetIfChanged then raises nothing, so no second hook is added.
            if (selectedCurve is not null && !ReferenceEquals(selectedCurve, value))
            {
                foreach (var p in selectedCurve.Points)
                {
                    p.PropertyChanged -= Point_PropertyChanged;
                }
            }

            this.RaiseAndSetIfChanged(ref selectedCurve, value);
        }
    }

    public CurveViewModel OriginCurve => originCurve.Value;

    public ReactiveCommand<Unit, Unit> SelectCurveCommand { get; }

    public ReactiveCommand<ToggleSwitch, Unit> UseBothGendersCommand { get; }

    public ReactiveCommand<ToggleSwitch, Unit> UseGrowthCurvesCommand { get; }

    public bool IsCurveChanged
    {
        get => isCurveChanged;
        set => this.RaiseAndSetIfChanged(ref isCurveChanged, value);
    }

    private void Point_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The explicit raise notifies listeners even when the recomputed value equals the old one,
        // which RaiseAndSetIfChanged alone would skip.
        IsCurveChanged = IsSelectedCurveChanged();
        this.RaisePropertyChanged(nameof(IsCurveChanged));
    }

    private bool IsSelectedCurveChanged()
    {
        // A missing curve or a different point count reports no change, so only weight edits on
        // point lists of equal length count.
        if (SelectedCurve is null || OriginCurve is null || SelectedCurve.Points.Count != OriginCurve.Points.Count)
        {
            return false;
        }

        // Both lists are sorted by Day and paired by position, with exact equality on the weights.
        // Example: baseline days 1 and 7 at 40 and 180; editing the selected day-7 female weight
        // to 185 gives true at position 1. A Day edit that reorders points changes which pairs are
        // compared.
        var originSortedItems = OriginCurve.Points.OrderBy(o => o.Day);
        var selectedSortedItems = SelectedCurve.Points.OrderBy(o => o.Day);

        for (var i = 0; i < originSortedItems.Count(); i++)
        {
            var originItem = originSortedItems.ElementAt(i);
            var selectedItem = selectedSortedItems.ElementAt(i);
            if (originItem.FemaleWeight != selectedItem.FemaleWeight || originItem.MaleWeight != selectedItem.MaleWeight)
            {
                return true;
            }
        }

        return false;
    }

    public void SaveCurveChanges()
    {
        // Setting null unhooks the points; setting the curve again reruns the pipeline, which
        // hooks them afresh, resets IsCurveChanged and copies the current values as the new
        // OriginCurve. The flag is then forced true and back to false so listeners see false
        // raised after the save.
        var oldValue = SelectedCurve;
        //nur wegen neuem Wert wird PropertyChanged aufgerufen
        SelectedCurve = null;
        SelectedCurve = oldValue;
        IsCurveChanged = true;
        IsCurveChanged = false;
    }

    public bool IsEqualTo(FlockViewModel other)
    {
        // && binds tighter than ||, so the same instance counts as equal even with pending curve
        // edits. Any other instance must match every scalar setting through IsEqual, and this
        // instance must have no unsaved curve edits. The curves themselves are not compared.
        return other is not null && (
                ReferenceEquals(this, other) || Id.IsEqual(other.Id) &&
                Name.IsEqual(other.Name) &&
                UseBothGenders.IsEqual(other.UseBothGenders) &&
                UseGrowthCurves.IsEqual(other.UseGrowthCurves) &&
                WeightFrom.IsEqual(other.WeightFrom) &&
                WeightTo.IsEqual(other.WeightTo) &&
                InitialWeightMale.IsEqual(other.InitialWeightMale) &&
                InitialWeightFemale.IsEqual(other.InitialWeightFemale)
                && !IsCurveChanged
            )
            ;
    }

    public FlockViewModel DeepClone()
    {

        var flock = new FlockViewModel
        {
            Id = Id,
            Name = Name,
            UseBothGenders = UseBothGenders,
            UseGrowthCurves = UseGrowthCurves,
            WeightFrom = WeightFrom,
            WeightTo = WeightTo,
            InitialWeightFemale = InitialWeightFemale,
            InitialWeightMale = InitialWeightMale
        };

        // The cloned curve is built with IsEditable false, so the clone's pipeline stores a
        // baseline but hooks no point handlers, and the clone's IsCurveChanged starts false.
        if (SelectedCurve is not null)
        {
            var curve = new CurveViewModel() { Name = SelectedCurve.Name };
            foreach (var p in SelectedCurve.Points)
            {
                curve.Points.Add
                (
                    new CurvePointViewModel
                    {
                        Day = p.Day,
                        FemaleWeight = p.FemaleWeight,
                        MaleWeight = p.MaleWeight,
                    }
                );
            }
            flock.SelectedCurve = curve;
        }


        return flock;
    }

    public object Clone() => DeepClone();
}
