/*
 * Ethernet section: an enable switch, a DHCP switch, and the IPv4 address, mask, gateway and DNS
 * plus the MAC, all held as strings. It inherits the server address and token from
 * ApiConfiguration, and Wifi extends it.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect
{
	[DataContract]
	public class Ethernet : ApiConfiguration
	{
		[DataMember(Name = "enable")] public bool Enable { get; set; }

		[DataMember(Name = "dhcp_enable")] public bool DhcpEnable { get; set; }

		[DataMember(Name = "ipv4_address")] public string Address { get; set; }

		[DataMember(Name = "ipv4_mask")] public string Mask { get; set; }

		[DataMember(Name = "ipv4_gateway")] public string Gateway { get; set; }

		[DataMember(Name = "ipv4_dns")] public string Dns { get; set; }

		[DataMember(Name = "mac")] public string Mac { get; set; }
	}
}
