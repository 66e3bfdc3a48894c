/*
 * Stores a timestamp in six bytes: minute, hour, day and month as single bytes, then the year as a
 * big-endian 16-bit value.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class LongDateTime
{
    public byte Min { get; private set; }

    public byte Hour { get; private set; }

    public byte Day { get; private set; }

    public byte Month { get; private set; }

    public ushort Year { get; private set; }

    internal static int Size() => sizeof(byte) // Byte TMin 
                                   + sizeof(byte)// Byte THour 
                                   + sizeof(byte)// Byte TDay 
                                   + sizeof(byte)// Byte TMonth             
                                   + sizeof(ushort); // UInt16 TYear    

    /// <summary>
    /// Values are kept as stored with no range checks, so impossible dates such as month 0 pass
    /// through unchanged.
    /// </summary>
    internal static LongDateTime Read(ref SpanReader reader)
    {
        return new LongDateTime
        {
            Min = reader.ReadByte(),
            Hour = reader.ReadByte(),
            Day = reader.ReadByte(),
            Month = reader.ReadByte(),
            Year = reader.ReadUInt16BigEndian(),
        };
    }

    /// <summary>
    /// Uses Read's field order, so a timestamp round-trips byte for byte.
    /// </summary>
    internal static void Write(LongDateTime self, ref SpanWriter writer)
    {
        writer.WriteByte(self.Min);
        writer.WriteByte(self.Hour);
        writer.WriteByte(self.Day);
        writer.WriteByte(self.Month);
        writer.WriteUInt16BigEndian(self.Year);
    }
}
