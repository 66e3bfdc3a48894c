/*
 * Holds weighing settings as notifying ReactiveUI properties: margins, ranges, a Day1/Day2 pair,
 * correction, filter and stabilization, each with a default set in the constructor. Two
 * subscriptions made in the constructor keep Day1 below Day2 by moving the other value whenever
 * one changes, so the order in which the two are set affects the result. IsEqualTo compares the
 * twelve notifying settings. The plain auto-properties in the Property region raise no
 * notification and are not compared.
 */
using System;
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

public class WeighingViewModel : ReactiveObject, IChangable<WeighingViewModel>
{
    private byte marginAboveFemale;
    private byte marginBelowFemale;
    private byte marginAboveMale;
    private byte marginBelowMale;
    private byte histogramRange;
    private byte uniformityRange;
    private ushort day1;
    private ushort day2;

    private float correctionValue;
    private byte filter;
    private float stabilizationRange;
    private byte stabilizationTime;

    /// <summary>
    /// This is the limit for pushing Day2 forward. Day2 is moved only while Day1 is below 999, so
    /// this rule never pushes it past 999.
    /// </summary>
    private const ushort MaximumDay = 999;

    public WeighingViewModel()
    {
        this.MarginAboveFemale = 30;
        this.MarginAboveMale = 30;
        this.MarginBelowFemale = 20;
        this.MarginBelowMale = 20;
        this.HistogramRange = 40;
        this.UniformityRange = 10;

        this.CorrectionValue = 0.0F;
        this.Filter = 12;
        this.StabilizationRange = 3.0F;
        this.StabilizationTime = 3;

        // WhenAnyValue emits the current value on subscribe, so with both days at 0 this fires at
        // once and sets Day2 to 1. Later, setting Day1 to 5 while Day2 is 3 moves Day2 to 6.
        _ = this.WhenAnyValue(x => x.Day1).Subscribe(o =>
              {
                  if (o >= this.Day2)
                  {
                      if (o < MaximumDay)
                      {
                          // o is below 999 here, so o + 1 fits in a ushort. The new Day2 re-enters
                          // the Day2 subscription, which finds Day1 already below it and does
                          // nothing.
                          this.Day2 = (ushort)(o + 1);
                      }
                  }
              });
        // Subscribed second, so its first emission sees Day1 at 0 and Day2 at 1 and does nothing.
        // Later, setting Day2 to 2 while Day1 is 4 moves Day1 to 1.
        _ = this.WhenAnyValue(x => x.Day2).Subscribe(o =>
              {
                  if (this.Day1 >= o)
                  {
                      // When Day2 is 0, Day1 is left unchanged and the two can stay equal.
                      // Likewise, Day1 at 999 or more leaves Day2 unchanged.
                      if (o > 0)
                      {
                          // o is at least 1 here, so o - 1 cannot wrap below zero.
                          this.Day1 = (ushort)(o - 1);
                      }
                  }
              });
    }

    public byte MarginAboveFemale { get => this.marginAboveFemale; set => this.RaiseAndSetIfChanged(ref this.marginAboveFemale, value); }
    public byte MarginBelowFemale { get => this.marginBelowFemale; set => this.RaiseAndSetIfChanged(ref this.marginBelowFemale, value); }
    public byte MarginAboveMale { get => this.marginAboveMale; set => this.RaiseAndSetIfChanged(ref this.marginAboveMale, value); }
    public byte MarginBelowMale { get => this.marginBelowMale; set => this.RaiseAndSetIfChanged(ref this.marginBelowMale, value); }
    public byte HistogramRange { get => this.histogramRange; set => this.RaiseAndSetIfChanged(ref this.histogramRange, value); }
    public byte UniformityRange { get => this.uniformityRange; set => this.RaiseAndSetIfChanged(ref this.uniformityRange, value); }
    public ushort Day1 { get => this.day1; set => this.RaiseAndSetIfChanged(ref this.day1, value); }
    public ushort Day2 { get => this.day2; set => this.RaiseAndSetIfChanged(ref this.day2, value); }
    public float CorrectionValue { get => this.correctionValue; set => this.RaiseAndSetIfChanged(ref this.correctionValue, value); }
    public byte Filter { get => this.filter; set => this.RaiseAndSetIfChanged(ref this.filter, value); }
    public float StabilizationRange { get => this.stabilizationRange; set => this.RaiseAndSetIfChanged(ref this.stabilizationRange, value); }
    public byte StabilizationTime { get => this.stabilizationTime; set => this.RaiseAndSetIfChanged(ref this.stabilizationTime, value); }

    /// <summary>
    /// Null gives false and the same instance gives true. Otherwise each of the twelve notifying
    /// settings, including the two floats, is compared with the IsEqual extension.
    /// </summary>
    public bool IsEqualTo(WeighingViewModel other)
    {
        return other is not null && (ReferenceEquals(this, other) ||
                                     (this.MarginAboveFemale.IsEqual(other.MarginAboveFemale)
                                         && this.MarginBelowFemale.IsEqual(other.MarginBelowFemale)
                                         && this.MarginAboveMale.IsEqual(other.MarginAboveMale)
                                         && this.MarginBelowMale.IsEqual(other.MarginBelowMale)
                                         && this.HistogramRange.IsEqual(other.HistogramRange)
                                         && this.UniformityRange.IsEqual(other.UniformityRange)
                                         && this.Day1.IsEqual(other.Day1)
                                         && this.Day2.IsEqual(other.Day2)
                                         && this.CorrectionValue.IsEqual(other.CorrectionValue)
                                         && this.Filter.IsEqual(other.Filter)
                                         && this.StabilizationRange.IsEqual(other.StabilizationRange)
                                         && this.StabilizationTime.IsEqual(other.StabilizationTime)));
    }

    #region Property
    /// <summary>
    /// These are plain auto-properties, so setting them raises no change notification.
    /// </summary>
    public object FlockName { get; set; }
    public int StartDay { get; set; }
    public int InitialWeightUndefined { get; set; }
    public object FlockSex { get; set; }
    public object SaveUpon { get; set; }
    public object CountingAge { get; set; }
    public object MovingAverage { get; set; }
    public object WeighingMode { get; set; }
    public double UndefinedMarginAbove { get; set; }
    public double UndefinedMarginBelow { get; set; }
    public double CalibrationPreferredWeight { get; set; }
    public int CorrectionStart { get; set; }
    public int CorrectionEnd { get; set; }
    public double CorrectionPercent { get; set; }
    public int LowPass { get; set; }
    #endregion
    }
