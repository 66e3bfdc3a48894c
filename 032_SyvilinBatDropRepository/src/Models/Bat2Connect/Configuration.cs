/*
 * Top-level Bat2Connect settings, grouping the weighing, GSM/LTE, scale, Modbus, Ethernet and WiFi
 * sections. The class carries both DataContract and Newtonsoft attributes, and the two sections
 * whose keys differ from their property names, gsm_lte and rs485_modbus, repeat those keys in
 * JsonProperty.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

[JsonObject]
[DataContract]
public class Configuration
{
	// 1. Weighing
	[DataMember(Name = "weighing")] public Weighing Weighing { get; set; }

	// 2. GSM
	[DataMember(Name = "gsm_lte")]
	[JsonProperty("gsm_lte")]
	public GsmLte GsmLte { get; set; }

	// 3. Scale
	[DataMember(Name = "scale")] public Scale Scale { get; set; }

	// 4. Modbus
	[DataMember(Name = "rs485_modbus")]
	[JsonProperty("rs485_modbus")]
	public Modbus Modbus { get; set; }

	// 5. Ethernet
	[DataMember(Name = "ethernet")] public Ethernet Ethernet { get; set; }

	// 6. WiFi
	[DataMember(Name = "wifi")] public Wifi Wifi { get; set; }
}
