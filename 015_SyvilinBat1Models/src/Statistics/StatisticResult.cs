using System;
using System.Runtime.Serialization;

namespace Syvilin.Bat1.Models.Statistics
{
	// Left out of the build: the programs use 037's StatisticResult (Syvilin.Bat1.Library.Device.Models).
#if BAT1_MODELS_STATISTIC_RESULT
	[DataContract]
	public class StatisticResult
	{
		[DataMember(Name = "flag")]
		public FilterFlag Flag { get; set; }

		[DataMember(Name = "count")]
		public int Count { get; set; }

		[DataMember(Name = "average")]
		public double Average { get; set; }

		[DataMember(Name = "sigma")]
		public double Sigma { get; set; }

		[DataMember(Name = "cv")]
		public double Cv { get; set; }

		[DataMember(Name = "uniformity")]
		public double Uniformity { get; set; }

		/// <summary>
		/// Nullable, so it is left out of the output until it has been set.
		/// </summary>
		[DataMember(Name = "weighingSpeed", EmitDefaultValue = false)]
		public double? WeighingSpeed { get; set; }

		[DataMember(Name = "histogram", EmitDefaultValue = false)]
		public Histogram Histogram { get; set; }

		[DataMember(Name = "averageFleshingScore", EmitDefaultValue = false)]
		public double? AverageFleshingScore { get; set; }

		[DataMember(Name = "weighingStarted", EmitDefaultValue = false)]
		public DateTime WeighingStarted { get; set; }
	}
#endif

	/// <summary>
	/// Values 64-79 and 128-143 are ranges for numbered fleshing scores and categories; group
	/// values come after them and match whole ranges.
	/// </summary>
	[DataContract]
	public enum FilterFlag
	{
		[EnumMember(Value = "none")] None = 0,
		[EnumMember(Value = "light")] Light = 1,
		[EnumMember(Value = "ok")] Ok = 2,
		[EnumMember(Value = "heavy")] Heavy = 3,

		[EnumMember(Value = "male")] Male = 4,
		[EnumMember(Value = "female")] Female = 5,
		[EnumMember(Value = "fleshingScore1")] FleshingScore1 = 64,
		[EnumMember(Value = "fleshingScoreLast")] FleshingScoreLast = 79,
		[EnumMember(Value = "category1")] Category1 = 128,
		[EnumMember(Value = "categoryLast")] CategoryLast = 143,
		[EnumMember(Value = "groupSex")] GroupSex = 144,
		[EnumMember(Value = "groupLimit")] GroupLimit = 145,
		[EnumMember(Value = "groupCategorization")] GroupCategorization = 146,
		[EnumMember(Value = "groupFleshingScore")] GroupFleshingScore = 147,
		[EnumMember(Value = "groupAll")] GroupAll = 148,

		// Other names 035, 036, 037 and 038 give these values.
		Selected1 = Light,
		Selected3 = Heavy,
		Plus = Light,
		Hold = Heavy,
		TooLight = Light,
		Normal = Ok,
		Weight = Ok,
		TooHeavy = Heavy,
		Minus = Male,
		MinusMinus = Female,
		OverweightHigh = Male,
		UnderweightLow = Female,
		Filter6 = FleshingScore1,
		Filter14 = FleshingScoreLast,
		FleshingScore0 = FleshingScore1,
		FleshingScore15 = FleshingScoreLast,
		Class0 = FleshingScore1,
		Class15 = FleshingScoreLast,
		Filter7 = Category1,
		Filter15 = CategoryLast,
		Category0 = Category1,
		Category15 = CategoryLast,
		SEX = GroupSex,
		Negative = GroupSex,
		LIMIT = GroupLimit,
		Positive = GroupLimit,
		CATEGORY = GroupCategorization,
		CATEGORY_FLAGGED = GroupCategorization,
		Category = GroupCategorization,
		FLESHING_SCORE = GroupFleshingScore,
		FleshingScore = GroupFleshingScore,
		ALL = GroupAll,
		All = GroupAll,
		AllPositive = GroupAll,
		WEIGHING_MODE_ALL = GroupAll,
		OnlineWeighingStarted = GroupAll,

		// Results 035 leaves out of a manual weighing: a value of its own, so the total (All)
		// is kept.
		ExtremesLow = 255
	}
}
