/*
 * A growth curve point pairing a day with a weight. Both setters raise property change
 * notifications only when the value differs, and Clone copies both values into a new point.
 */
using Api.Common.Models.Extensions;
using ReactiveUI;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Models;

public class GrowthCurvePointModel(int day, double weight) : ReactiveObject, IChangable<GrowthCurvePointModel>
{
    private int day = day;
    private double weight = weight;
    public int Day
    {
        get => day;
        set => this.RaiseAndSetIfChanged(ref day, value);
    }

    public double Weight
    {
        get => weight;
        set => this.RaiseAndSetIfChanged(ref weight, value);
    }

    /// <summary>
    /// False for null, true for the same reference, and otherwise both fields are compared via
    /// IsEqual.
    /// </summary>
    public bool IsEqualTo(GrowthCurvePointModel other)
    {
        return other != null && (this == other ||
                                 (Day.IsEqual(other.Day) && Weight.IsEqual(other.Weight)));
    }
    public GrowthCurvePointModel Clone()
    {
        return new GrowthCurvePointModel(Day, Weight);
    }
}
