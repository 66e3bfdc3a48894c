/*
 * One growth-curve point, a day and a weight, stored as two big-endian 16-bit values in four
 * bytes; Read and Write share that order, so a point round-trips unchanged.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class CurvePoint
{
    public ushort Day { get; internal set; }

    public ushort Weight { get; internal set; }

    internal static int Size() => sizeof(ushort) + sizeof(ushort);//UInt16 Day + UInt16 Weight

    internal static CurvePoint Read(ref SpanReader reader)
    {
        return new CurvePoint
        {
            Day = reader.ReadUInt16BigEndian(),
            Weight = reader.ReadUInt16BigEndian(),
        };
    }

    internal static void Write(CurvePoint self,ref SpanWriter writer)
    {
        writer.WriteUInt16BigEndian(self.Day);
        writer.WriteUInt16BigEndian(self.Weight);
    }
}
