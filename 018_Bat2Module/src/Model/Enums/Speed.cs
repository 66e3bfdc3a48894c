/*
 * Baud rates whose values equal the rate named; uint is needed because 115200 exceeds the ushort
 * range.
 */
namespace Bat2.Module.Model.Enums
{
    public enum Speed : uint
    {
        S1200 = 1200,
        S2400 = 2400,
        S4800 = 4800,
        S9600 = 9600,
        S19200 = 19200,
        S38400 = 38400,
        S57600 = 57600,
        S115200 = 115200,
    }
}
