/*
 * Decodes one day's archive record from a shared SpanReader. The record holds a day number and a
 * timestamp, then two each of statistics, histograms, last averages, target weights and uniformity
 * values, read strictly in that order. There is no Write counterpart, so records only come from
 * device data.
 */
using Bat2.Module.Extensions;

using SpanDex;

namespace Bat2.Module.Model;

public class Archive
{
    public ushort DayNumber { get; private set; }

    public LongDateTime DateTime { get; private set; }

    public Statistic[] Stat { get; private set; }

    public Histogram[] Hist { get; private set; }

    public ushort[] LastAverage { get; private set; }

    public ushort[] TargetWeight { get; private set; }

    public byte RealUniformityUsed { get; private set; }

    public byte[] RealUniformity { get; private set; }

    /// <summary>
    /// With LongDateTime at 6 bytes and Histogram at 86, this is 2 + 6 + 20 + 172 + 4 + 4 + 1 + 2 =
    /// 211 bytes. ArchiveDailyInfo and Flash multiply it to find later records, so it must match
    /// Read exactly.
    /// </summary>
    internal static int Size() => 2                       // UInt16 DayNumber
                                  + LongDateTime.Size()   // LongDateTime DateTime
                                  + Statistic.Size() * 2  // Statistic(Adult) Stat[2]
                                  + Histogram.Size() * 2  // Histogram(Adult) Hist[2]
                                  + sizeof(ushort) * 2    // UInt16 LastAverage[2]
                                  + sizeof(ushort) * 2    // UInt16 TargetWeight[2]
                                  + 1                     // Byte RealUniformityUsed
                                  + 2;                    // Byte RealUniformity[2]

    internal static Archive Read(ref SpanReader reader)
    {
        // Object initializers run in written order, so each member takes its bytes in the sequence
        // Size counts; reordering them would shift every later field.
        return new Archive
        {
            DayNumber = reader.ReadUInt16BigEndian(),
            DateTime = LongDateTime.Read(ref reader),
            Stat = ReadStatistics(ref reader),
            Hist = ReadHistograms(ref reader),
            LastAverage = reader.ReadUInt16Array(2),
            TargetWeight = reader.ReadUInt16Array(2),
            RealUniformityUsed = reader.ReadByte(),
            RealUniformity = reader.ReadByteArray(2)
        };
    }

    private static Statistic[] ReadStatistics(ref SpanReader reader)
    {
        var slot = new Statistic[2];

        for (int i = 0; i < slot.Length; i++)
        {
            slot[i] = Statistic.Read(ref reader);
        }

        return slot;
    }

    private static Histogram[] ReadHistograms(ref SpanReader reader)
    {
        var slot = new Histogram[2];

        for (int i = 0; i < slot.Length; i++)
        {
            slot[i] = Histogram.Read(ref reader);
        }

        return slot;
    }
}
