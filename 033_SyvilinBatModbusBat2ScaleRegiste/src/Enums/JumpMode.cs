/*
 * Values for jump mode; RegisterConstants.GetJumpMode turns any number it does not know into Both.
 */
namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums
{
	public enum JumpMode
	{
		Enter = 0,
		Leave = 1,
		Both = 2
	}
}
