/*
 * Reads weight statistic sums: two floats, XSuma and X2Suma, then a big-endian 16-bit Count, 4 + 4
 * + 2 = 10 bytes in all.
 */
using Bat2.Module.Extensions;

using SpanDex;

namespace Bat2.Module.Model;

public class Statistic
{
    public float XSuma { get; private set; }

    public float X2Suma { get; private set; }

    public ushort Count { get; private set; }

    internal static int Size() => 4 + 4 + 2;    //TFloat XSuma; TFloat X2Suma; UInt16 Count 

    internal static Statistic Read(ref SpanReader reader)
    {
        return new Statistic
        {
            XSuma = reader.ReadFloat(),
            X2Suma = reader.ReadFloat(),
            Count = reader.ReadUInt16BigEndian(),
        };
    }
}
