/*
 * Chooses how a histogram step is found: Range mode derives it from a percent of the average,
 * otherwise Step is used directly.
 */
using System.Runtime.Serialization;
using Bat1.Config;

namespace Syvilin.Bat1.Models
{
	[DataContract]
	public class HistogramConfig
	{
		[DataMember(Name = "mode")]
		public HistogramMode Mode { get; set; }

		[DataMember(Name = "range")]
		public int Range { get; set; }

		[DataMember(Name = "step")]
		public double Step { get; set; }
	}
}
