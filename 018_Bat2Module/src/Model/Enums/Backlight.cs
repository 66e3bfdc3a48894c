/*
 * Byte-coded backlight setting: off 0, on 1, automatic 2.
 */
namespace Bat2.Module.Model.Enums
{
    public enum Backlight : byte
    {
        Off = 0,
        On = 1,
        Auto = 2,
    }
}
