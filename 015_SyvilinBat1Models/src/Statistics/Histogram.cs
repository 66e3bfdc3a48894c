/*
 * Serializable histogram: Values holds slot centres and Counts the number of samples in each slot,
 * with Step as the slot width.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syvilin.Bat1.Models.Statistics
{
	[DataContract]
	public class Histogram
	{
		public Histogram(int slotsCount)
		{
			SlotsCount = slotsCount;
			// Capacity only; both lists start empty and are filled later, one entry per slot.
			Values = new List<double>(slotsCount);
			Counts = new List<int>(slotsCount);
		}

		public Histogram(int slotsCount, IEnumerable<double> values, IEnumerable<int> counts)
		{
			SlotsCount = slotsCount;
			Values = new List<double>(values);
			Counts = new List<int>(counts);
		}

		[DataMember(Name = "slotsCount")]
		public int SlotsCount { get; }

		[DataMember(Name = "step")]
		public double Step { get; set; }

		[DataMember(Name = "values")]
		public ICollection<double> Values { get; }

		[DataMember(Name = "counts")]
		public ICollection<int> Counts { get; }
	}
}
