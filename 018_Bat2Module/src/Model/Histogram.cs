/*
 * Reads an 86-byte weight histogram: big-endian 32-bit Center and Step, then 39 big-endian 16-bit
 * slot values. There is no Write, so histograms only come from device data.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class Histogram
{
    internal const int HistogramSlots = 39;

    public int Center { get; private set; }

    public int Step { get; private set; }

    public ushort[] Slot { get; private set; }

    /// <summary>
    /// 4 + 4 + 39 × 2 = 86 bytes; each Archive record holds two of these.
    /// </summary>
    internal static int Size() => sizeof(int) // int Center
                                  + sizeof(int) // int Step 
                                  + sizeof(ushort) * HistogramSlots;  // UInt16 Slot[HistogramSlots] 

    internal static Histogram Read(ref SpanReader reader)
    {
        return new Histogram
        {
            Center = reader.ReadInt32BigEndian(),
            Step = reader.ReadInt32BigEndian(),
            Slot = ReadSlots(ref reader)
        };
    }

    private static ushort[] ReadSlots(ref SpanReader reader)
    {
        var slots = new ushort[HistogramSlots];

        for (int i = 0; i < HistogramSlots; i++)
        {
            slots[i] = reader.ReadUInt16BigEndian();
        }

        return slots;
    }
}
