/*
 * A named weight band bounded by its low and high limits.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat1.Models
{
	[DataContract]
	public class WeighingCategory
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "lowLimit")]
		public double LowLimit { get; set; }

		[DataMember(Name = "highLimit")]
		public double HighLimit { get; set; }
	}
}
