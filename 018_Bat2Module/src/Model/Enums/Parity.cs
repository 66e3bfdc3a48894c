/*
 * Byte-coded serial parity for the RS-485 settings, from None to Mark.
 */
namespace Bat2.Module.Model.Enums
{
    public enum Parity : byte
    {
        None = 0,
        Even = 1,
        Odd = 2,
        Mark = 3,
    }
}
