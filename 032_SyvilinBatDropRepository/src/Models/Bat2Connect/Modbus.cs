/*
 * RS-485 Modbus section: an enable switch, an int address and baud rate, parity and protocol
 * enums, and a reply delay and silent interval whose keys state milliseconds. Baud rate is a plain
 * int here, where Bat2 Modbus uses a Speed enum.
 */
using System.Runtime.Serialization;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect
{
	[DataContract]
	public class Modbus
	{
		[DataMember(Name = "enable")] public bool Enable { get; set; }

		[DataMember(Name = "address")] public int Address { get; set; }

		[DataMember(Name = "baud_rate")] public int BaudRate { get; set; }

		[DataMember(Name = "parity")] public ModbusParity Parity { get; set; }

		[DataMember(Name = "protocol")] public ModbusProtocol Protocol { get; set; }

		[DataMember(Name = "reply_delay_milliseconds")]
		public int ReplyDelay { get; set; }

		[DataMember(Name = "silent_interval_milliseconds")]
		public int SilentInterval { get; set; }
	}
}
