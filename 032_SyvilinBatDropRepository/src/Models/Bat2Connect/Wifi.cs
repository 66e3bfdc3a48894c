/*
 * WiFi section: inherits Ethernet's switches, addressing and server fields, and adds the network
 * name, key and an int security type.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect
{
	[DataContract]
	public class Wifi : Ethernet
	{
		[DataMember(Name = "ssid")] public string Ssid { get; set; }

		[DataMember(Name = "key")] public string Key { get; set; }

		[DataMember(Name = "sec_type")] public int SecurityType { get; set; }
	}
}
