/*
 * One three-byte logger sample, a flag byte then a big-endian 16-bit value; each archived day
 * carries 1801 of them.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class LoggerSample
{
    public byte Flag { get; private set; }

    public ushort Value { get; private set; }

    internal static int Size() => 1 + sizeof(ushort);//Byte Flag; UInt16 Value 

    internal static LoggerSample Read(ref SpanReader reader)
    {
        return new LoggerSample
        {
            Flag = reader.ReadByte(),
            Value = reader.ReadUInt16BigEndian(),
        };
    }
}
