/*
 * One recorded weighing: when it was taken, its weight, and the designation that statistics
 * filtering matches against.
 */
using System;
using System.Runtime.Serialization;
using Bat1.Config;

namespace Syvilin.Bat1.Models
{
	[DataContract]
	public class WeighingSample
	{
		[DataMember(Name = "dateTime")]
		public DateTime DateTime { get; set; }

		[DataMember(Name = "weight")]
		public double Weight { get; set; }

		[DataMember(Name = "flag")]
		public SampleDesignation Flag { get; set; }
	}
}
