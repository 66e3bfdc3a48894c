/*
 * Data-contract description of one export folder. UsbReader fills it from the folder name and path
 * and keeps one per serial number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bat2Connect.Usb.Models
{
	[DataContract]
	public class Bat2ConnectInfo
	{
		public Bat2ConnectInfo()
		{
			StatisticsMetaData = new List<Bat2ConnectStatisticsInfo>();
		}

		[DataMember(Name = "serialNumber")]
		public string SerialNumber { get; set; }

		[DataMember(Name = "scaleName")]
		public string ScaleName { get; set; }

		[DataMember(Name = "exportTimeStamp")]
		public DateTimeOffset ExportTimeStamp { get; set; }

		[DataMember(Name = "fullName")]
		public string FullName { get; set; }

		/// <summary>
		/// Getter-only collection that the constructor sets to an empty list. Callers add to it
		/// rather than replace it.
		/// </summary>
		[DataMember(Name = "statisticsMetaData")]
		public ICollection<Bat2ConnectStatisticsInfo> StatisticsMetaData { get; }
	}
}
