/*
 * Server address and token fields, written as http_post_url and authorization_token, that
 * Ethernet, Wifi and GsmLte inherit.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect
{
	[DataContract]
	public class ApiConfiguration
	{
		[DataMember(Name = "http_post_url")] public string ServerAddress { get; set; }

		[DataMember(Name = "authorization_token")] public string Token { get; set; }
	}
}
