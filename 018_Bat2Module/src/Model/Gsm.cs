/*
 * Holds the GSM messaging settings and five 15-character phone numbers, in a layout that depends
 * on the version. Non-11x layouts insert a two-byte DayMidnight1 and three single bytes between
 * PeriodMidnight1 and SendOnRequest. 11x layouts instead add ExecuteOnRequest right after
 * SendOnRequest. Fields absent from a layout stay 0 after Read and are not written, so Read and
 * Write must receive the same version.
 */
using Bat2.Module.Extensions;
using SpanDex;

namespace Bat2.Module.Model;

public class Gsm
{
    internal const int GsmNumberCount = 5;
    internal const int GsmNumberLength = 15;

    public const byte MinPeriodMidnight = 1;
    public const byte MaxPeriodMidnight = 99;

    public const ushort MinDayMidnight1 = 0;
    public const ushort MaxDayMidnight1 = 999;

    /// <summary>
    /// The version-dependent part: one ExecuteOnRequest byte for 11x, or 2 + 1 + 1 + 1 bytes for
    /// DayMidnight1, PeriodMidnight2, MidnightSendHour and MidnightSendMin.
    /// </summary>
    private const int Size11x = 1;
    private const int Size15x = 5;

    public byte Use { get; internal set; }

    public byte SendMidnight { get; internal set; }

    public byte PeriodMidnight1 { get; internal set; }

    public ushort DayMidnight1 { get; internal set; }

    public byte PeriodMidnight2 { get; internal set; }

    public byte MidnightSendHour { get; internal set; }

    public byte MidnightSendMin { get; internal set; }

    public byte SendOnRequest { get; internal set; }

    public byte ExecuteOnRequest { get; internal set; }

    public byte CheckNumbers { get; internal set; }

    public byte NumberCount { get; internal set; }

    public string[] Numbers { get; internal set; }

    public Gsm()
    {
        Numbers = new string[GsmNumberCount];
    }

    /// <summary>
    /// 11x layouts come to 1 + 1 + 1 + 1 + 1 + 1 + 1 + 75 = 82 bytes, other layouts to 86.
    /// </summary>
    internal static int Size(ushort version) => 1                            //TUseEnum Use; 
                                                    + 1                       //TUseEnum SendMidnight; 
                                                    + 1                       //Byte PeriodMidnight1;      // 1-99  
                                                    + 1                       //TUseEnum SendOnRequest; 
                                                    + version.Value(Size11x, Size15x)//Byte ExecuteOnRequest or NumberDayMidnight1, PeriodMidnight2, MidnightSendHour, MidnightSendMin
                                                    + 1                       //TUseEnum CheckNumbers; 
                                                    + 1                       //Byte iAktNumbersOfTelephonNumbers; 
                                                    + GsmNumberLength * GsmNumberCount;//AnsiString[15] TelephonNumber[5] 

    internal static Gsm Read(ref SpanReader reader, ushort version)
    {
        var result = new Gsm
        {
            Use = reader.ReadByte(),
            SendMidnight = reader.ReadByte(),
            PeriodMidnight1 = reader.ReadByte()
        };

        // These fields sit directly after PeriodMidnight1; everything after them is read by
        // position, so their place in the sequence matters.
        if (!version.Is11xVersion())
        {
            result.DayMidnight1 = reader.ReadUInt16BigEndian();
            result.PeriodMidnight2 = reader.ReadByte();
            result.MidnightSendHour = reader.ReadByte();
            result.MidnightSendMin = reader.ReadByte();
        }

        result.SendOnRequest = reader.ReadByte();

        // In 11x layouts this single byte replaces the four non-11x fields and comes after
        // SendOnRequest rather than before it.
        if (version.Is11xVersion())
        {
            result.ExecuteOnRequest = reader.ReadByte();
        }

        result.CheckNumbers = reader.ReadByte();
        result.NumberCount = reader.ReadByte();
        // NumberCount does not limit this read; all five slots are always consumed.
        result.Numbers = reader.ReadAsciStringArray(GsmNumberCount, GsmNumberLength);
        return result;
    }

    internal static void Write(Gsm self, ref SpanWriter writer, ushort version)
    {
        writer.WriteByte(self.Use);
        writer.WriteByte(self.SendMidnight);
        writer.WriteByte(self.PeriodMidnight1);

        if (!version.Is11xVersion())
        {
            writer.WriteUInt16BigEndian(self.DayMidnight1);
            writer.WriteByte(self.PeriodMidnight2);
            writer.WriteByte(self.MidnightSendHour);
            writer.WriteByte(self.MidnightSendMin);
        }

        writer.WriteByte(self.SendOnRequest);

        if (version.Is11xVersion())
        {
            writer.WriteByte(self.ExecuteOnRequest);
        }

        writer.WriteByte(self.CheckNumbers);
        writer.WriteByte(self.NumberCount);
        writer.WriteAsciiStringArray(self.Numbers, GsmNumberCount, GsmNumberLength);
    }
}
