/*
 * Weighing settings: sorting and saving modes, a low and high weight limit, fleshing score names
 * and named weight categories.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Bat1.Config;

namespace Syvilin.Bat1.Models
{
	[DataContract]
	public class WeighingConfig
	{
		/// <summary>
		/// Both lists start empty and have private setters, so callers fill them in place rather
		/// than replacing them.
		/// </summary>
		public WeighingConfig()
		{
			Categories = new List<WeighingCategory>();
			FleshingScores = new List<string>();
		}

		[DataMember(Name = "sortingMode")]
		public SortingMode SortingMode { get; set; }

		[DataMember(Name = "savingMode")]
		public SavingMode SavingMode { get; set; }

		[DataMember(Name = "lowLimit")]
		public double LowLimit { get; set; }

		[DataMember(Name = "highLimit")]
		public double HighLimit { get; set; }

		[DataMember(Name = "fleshingScores")]
		public ICollection<string> FleshingScores { get; private set; }

		[DataMember(Name = "categories")]
		public ICollection<WeighingCategory> Categories { get; private set; }
	}
}
