/*
 * Data-contract entry for one Records CSV file: its full path, its start stamp and its day count.
 */
using System;
using System.Runtime.Serialization;

namespace Bat2Connect.Usb.Models
{
	[DataContract]
	public class Bat2ConnectStatisticsInfo
	{

		[DataMember(Name = "initialTimeStamp")]
		public DateTime InitialTimeStamp { get; set; }

		[DataMember(Name = "days")]
		public int Days { get; set; }

		[DataMember(Name = "fullPath")]
		public string FullPath { get; set; }
	}
}
