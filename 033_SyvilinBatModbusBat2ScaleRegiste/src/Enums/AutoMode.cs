/*
 * Values for automatic mode; RegisterConstants.GetAutoMode turns raw register numbers into them.
 */
namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums
{
	public enum AutoMode
	{
		WithoutGain = 0,
		WithGain = 1,
	}
}
