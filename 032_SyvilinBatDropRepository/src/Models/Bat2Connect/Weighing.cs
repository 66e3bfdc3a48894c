/*
 * Weighing section of a Bat2Connect configuration: flock name, filtering and stabilisation, saving
 * trigger, margins for each sex, uniformity, a correction window, starting day and weights,
 * growth-curve choices, weighing modes and time window, and a calibration weight. Each property is
 * written under its DataMember key, and many keys end in their unit, such as percentages, seconds,
 * grams or day.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

[DataContract]
public class Weighing
{
	[DataMember(Name = "flock_name")] public string FlockName { get; set; }

	/// <summary>
	/// An int sample count, per the key, where Bat2 Weighing has a byte Filter.
	/// </summary>
	[DataMember(Name = "low_pass_length_samples")]
	public int LowPass { get; set; }

	/// <summary>
	/// Percentages and seconds are doubles here, while Bat2 Weighing keeps a float range and a byte
	/// time.
	/// </summary>
	[DataMember(Name = "stabilisation_range_percentages")]
	public double StabilizationRange { get; set; }

	[DataMember(Name = "stabilisation_time_seconds")]
	public double StabilizationTime { get; set; }

	[DataMember(Name = "save_upon")] public SaveUpon SaveUpon { get; set; }

	/// <summary>
	/// Mixed margins go to the Undefined properties; males and females each get their own above and
	/// under pair below.
	/// </summary>
	[DataMember(Name = "weighing_margin_mixed__above_percentages")]
	public double UndefinedMarginAbove { get; set; }

	[DataMember(Name = "weighing_margin_mixed__under_percentages")]
	public double UndefinedMarginBelow { get; set; }

	[DataMember(Name = "weighing_margin_males__above_percentages")]
	public double MaleMarginAbove { get; set; }

	[DataMember(Name = "weighing_margin_males__under_percentages")]
	public double MaleMarginBelow { get; set; }

	[DataMember(Name = "weighing_margin_females__above_percentages")]
	public double FemaleMarginAbove { get; set; }

	[DataMember(Name = "weighing_margin_females__under_percentages")]
	public double FemaleMarginBelow { get; set; }

	[DataMember(Name = "uniformity_range_percentages")]
	public double UniformityRange { get; set; }

	/// <summary>
	/// The correction is stored as a start day, an end day and a percentage, while Bat2 Weighing
	/// has two ushort days and one float value.
	/// </summary>
	[DataMember(Name = "correction_start_day")]
	public int CorrectionStart { get; set; }

	[DataMember(Name = "correction_end_day")]
	public int CorrectionEnd { get; set; }

	[DataMember(Name = "correction_percentages")]
	public double CorrectionPercent { get; set; }

	[DataMember(Name = "start_day")] public int StartDay { get; set; }

	/// <summary>
	/// Initial weights in grams for mixed, male and female flocks; Undefined again stands for
	/// mixed.
	/// </summary>
	[DataMember(Name = "initial_weight_mixed_grams")]
	public double InitialWeightUndefined { get; set; }

	[DataMember(Name = "initial_weight_males_grams")]
	public double InitialWeightMale { get; set; }

	[DataMember(Name = "initial_weight_females_grams")]
	public double InitialWeightFemale { get; set; }

	[DataMember(Name = "counting_age")] public CountingAge CountingAge { get; set; }

	[DataMember(Name = "flock_sex")] public Sex FlockSex { get; set; }

	[DataMember(Name = "moving_average")] public MovingAverage MovingAverage { get; set; }

	/// <summary>
	/// Growth curves are picked by int id, and GrowthCurve carries an int Id for this.
	/// </summary>
	[DataMember(Name = "using_growth_curve_id")]
	public int UsingGrowthCurveId { get; set; }

	[DataMember(Name = "final_phase_start_day")]
	public int FinalPhaseStartDay { get; set; }

	/// <summary>
	/// The DataMember string, not the property name, is the written key, so editing
	/// compare_growth_cure_id changes the key in stored data.
	/// </summary>
	[DataMember(Name = "compare_growth_cure_id")]
	public int CompareGrowthCurveId { get; set; }

	[DataMember(Name = "growth_curves")] public ICollection<GrowthCurve> GrowthCurves { get; set; }

	[DataMember(Name = "birds_type")] public BirdsType BirdsType { get; set; }

	[DataMember(Name = "weighing_mode")] public WeighingMode WeighingMode { get; set; }

	[DataMember(Name = "initial_weighing_mode")]
	public WeighingMode InitialWeighingMode { get; set; }

	[DataMember(Name = "final_weighing_mode")]
	public WeighingMode FinalWeighingMode { get; set; }

	/// <summary>
	/// Start and end of the weighing window as plain ints; the keys give no unit.
	/// </summary>
	[DataMember(Name = "weighing_time_start")]
	public int WeighingTimeStart { get; set; }

	[DataMember(Name = "weighing_time_end")]
	public int WeighingTimeEnd { get; set; }

	[DataMember(Name = "calibration_preferred_reference_weight_grams")]
	public double CalibrationPreferredWeight { get; set; }
}
