/*
 * Holds four scale calibration values and round-trips them through a fixed 13-byte layout: three
 * big-endian 32-bit integers, then one byte.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class Calibration
{
    public int ZeroCalibration { get; private set; }

    public int RangeCalibration { get; private set; }

    public int Range { get; private set; }

    public byte Division { get; private set; }

    internal static int Size() => sizeof(int)//int ZeroCalibration 
                                  + sizeof(int) // int RangeCalibration 
                                  + sizeof(int) // int Range 
                                  + 1; // Byte Division 

    internal static Calibration Read(ref SpanReader reader)
    {
        return new Calibration
        {
            ZeroCalibration = reader.ReadInt32BigEndian(),
            RangeCalibration = reader.ReadInt32BigEndian(),
            Range = reader.ReadInt32BigEndian(),
            Division = reader.ReadByte(),
        };
    }

    /// <summary>
    /// Writes fields in the same order and byte order that Read uses, so a value read and written
    /// back gives the same 13 bytes; a null self throws on the first field access.
    /// </summary>
    internal static void Write(Calibration self,ref SpanWriter writer)
    {
        writer.WriteInt32BigEndian(self.ZeroCalibration);
        writer.WriteInt32BigEndian(self.RangeCalibration);
        writer.WriteInt32BigEndian(self.Range);
        writer.WriteByte(self.Division);
    }

}
