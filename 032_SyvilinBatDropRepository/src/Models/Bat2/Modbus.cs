/*
 * Bat2 Modbus link settings: a byte address, speed, parity and protocol enums, a reply delay and a
 * silent interval.
 */
using Bat2.Module.Model.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Modbus
{
	public byte Address { get; set; }
	public Speed Speed { get; set; }
	public Parity Parity { get; set; }
	public Protocol Protocol { get; set; }
	public ushort ReplyDelay { get; set; }
	public byte SilentInterval { get; set; }
}
