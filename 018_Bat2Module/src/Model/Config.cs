/*
 * Maps the device's general settings block to and from bytes. The version number decides the
 * layout: 11x versions carry a two-byte identification number and a battery byte, other versions a
 * ten-byte identification number and no battery byte. The reserved area and the Gsm part also
 * change size with the version. Read and Write walk one fixed field order that Size counts, nested
 * types handle their own parts, and Write ends with a checksum byte. The constants give defaults
 * and allowed ranges for the editable settings.
 */
using System;
using System.Globalization;
using System.Text;

using Bat2.Module.Extensions;
using Bat2.Module.Model.Enums;

using SpanDex;

namespace Bat2.Module.Model;

public class Config
{
    /// <summary>
    /// Byte count of the identification number outside 11x versions; only the low four bits of each
    /// byte are used.
    /// </summary>
    internal const int IdLength = 10;
    internal const int ReservedLength11x = 11;
    internal const int ReservedLength15x = 5;

    public const byte MinMargin = 0;
    public const byte MaxMargin = 99;
    public const byte DefaultMarginAbove = 30;
    public const byte DefaultMarginBelow = 20;

    public const byte MinFilter = 1;
    public const byte MaxFilter = 40;
    public const byte DefaultFilter = 12;

    public const float MinStabilizationRange = 0f;
    public const float MaxStabilizationRange = 25f;
    public const float DefaultStabilizationRange = 3f;

    public const byte MinStabilizationTime = 2;
    public const byte MaxStabilizationTime = 9;
    public const byte DefaultStabilizationTime = 3;

    public const AutoMode DefaultAutoMode = AutoMode.WithGain;

    public const JumpMode DefaultJumpMode = JumpMode.Both;

    public const Unit DefaultUnits = Unit.Kg;

    public const byte MinHistogramRange = 10;
    public const byte MaxHistogramRange = 100;
    public const byte DefaultHistogramRange = 40;

    public const byte MinUniformityRange = 1;
    public const byte MaxUniformityRange = 49;
    public const byte DefaultUniformityRange = 10;

    public const ushort MinCorrectionDay = 0;
    public const ushort MaxCorrectionDay = 999;
    public const float MinCorrection = 1;
    public const float MaxCorrection = 25.5f;

    public const Backlight DefaultBacklight = Backlight.On;


    public Version Version { get; private set; }
    public byte Build { get; private set; }
    public HwVersion HwVersion { get; internal set; }
    public string IdentificationNumber { get; private set; }
    public byte Language { get; private set; }
    public byte[] MarginAbove { get; private set; }
    public byte[] MarginBelow { get; private set; }
    public byte Filter { get; internal set; }
    public float StabilizationRange { get; internal set; }
    public byte StabilizationTime { get; internal set; }
    public AutoMode AutoMode { get; internal set; }
    public JumpMode JumpMode { get; internal set; }
    public Unit Units { get; internal set; }
    public byte HistogramRange { get; internal set; }
    public byte UniformityRange { get; internal set; }
    public WeighingStart WeighingStart { get; private set; }
    public Gsm Gsm { get; private set; }
    public Backlight Backlight { get; internal set; }
    public byte Battery { get; private set; }
    public Rs485 Rs485 { get; private set; }
    public byte ComparisonFlock { get; private set; }
    public WeightCorrection WeightCorrection { get; internal set; }
    public byte Checksum { get; private set; }

    /// <summary>
    /// Fills every setting with its declared default for the given layout version.
    /// IdentificationNumber starts empty, and Build, Language, Battery, ComparisonFlock and
    /// Checksum stay 0.
    /// </summary>
    public Config(ConfigVersion version = ConfigVersion.v16x)
    {
        Version = version.Parse();

        IdentificationNumber = "";

        MarginAbove = new byte[] { DefaultMarginAbove, DefaultMarginAbove };

        MarginBelow = new byte[] { DefaultMarginBelow, DefaultMarginBelow };

        Filter = DefaultFilter;

        StabilizationRange = DefaultStabilizationRange;

        StabilizationTime = DefaultStabilizationTime;

        AutoMode = DefaultAutoMode;

        JumpMode = DefaultJumpMode;

        Units = DefaultUnits;

        HistogramRange = DefaultHistogramRange;

        UniformityRange = DefaultUniformityRange;

        WeighingStart = new WeighingStart();

        Gsm = new Gsm();

        Backlight = DefaultBacklight;

        Rs485 = new Rs485();

        WeightCorrection = new WeightCorrection();
    }

    /// <summary>
    /// The leading 4 covers the two-byte Version, Build and the hardware-version byte. The
    /// version-dependent terms pair with the Is11xVersion branches in Read and Write: two bytes or
    /// IdLength for the identification number, one battery byte or none, and ReservedLength11x or
    /// ReservedLength15x reserved bytes. Write uses this length to place the checksum.
    /// </summary>
    internal static int Size(ushort version) => 4 + version.Value(2, IdLength) // ushort Version, Byte Build, TBatFlag HardwareVersion, IdentificationNumber
                                                  + sizeof(byte) // Language 
                                                  + 2 // MarginPlus[2]
                                                  + 2 // MarginMinus[2] 
                                                  + sizeof(byte) // Filter 
                                                  + sizeof(byte) // Stability 
                                                  + sizeof(byte) // StabilityTime 
                                                  + sizeof(byte) // AutoMode 
                                                  + sizeof(byte) // JumpMode 
                                                  + sizeof(byte) // Weight unit 
                                                  + sizeof(byte) // HistogramRange 
                                                  + sizeof(byte) // UniformityRange 
                                                  + WeighingStart.Size() // TWeighingStart 
                                                  + Gsm.Size(version) // TGsmCfg 
                                                  + sizeof(byte) // Brightness 
                                                  + version.Value(1, 0) // Byte EnergyOwnOperation 
                                                  + Rs485.Size() // TRS485
                                                  + sizeof(byte) // N Menu Ukazarelnej Bramy 
                                                  + WeightCorrection.Size() // TWeightCorrection 
                                                  + version.Value(ReservedLength11x, ReservedLength15x) // Byte rez 
                                                  + sizeof(byte); // Byte Checksum 

    /// <summary>
    /// Branches follow the version parameter, not the Version value read from the first two bytes.
    /// Starting from the v16x defaults does no harm, because every property is reassigned below.
    /// </summary>
    internal static Config Read(ref SpanReader reader, ushort version)
    {
        var result = new Config(ConfigVersion.v16x)
        {
            Version = reader.ReadUInt16BigEndian().Parse(),
            Build = reader.ReadByte(),
            HwVersion = reader.ReadByte().GetHwVersion(version),
        };

        if (version.Is11xVersion())
        {
            // 11x layouts store the number as a big-endian 16-bit integer, so it becomes that
            // integer's decimal text.
            result.IdentificationNumber = reader.ReadUInt16BigEndian().ToString();
        }
        else
        {
            var sb = new StringBuilder();
            // Each byte adds the decimal text of its low nibble, and zero nibbles are skipped
            // until a nonzero one appears. For example, nibbles 0,0,1,2,0,3,0,0,0,0 give
            // "12030000"; a nibble from 10 to 15 adds two characters, and ten zero nibbles give an
            // empty string.
            foreach (var id in reader.ReadByteArray(IdLength))
            {
                int v = id & 0x0F;
                sb.Append(v is 0 && sb.Length < 1
                    ? string.Empty
                    : v.ToString(CultureInfo.InvariantCulture));
            }

            result.IdentificationNumber = sb.ToString();
        }

        result.Language = reader.ReadByte();
        result.MarginAbove = reader.ReadByteArray(2);
        result.MarginBelow = reader.ReadByteArray(2);
        result.Filter = reader.ReadByte();
        // The range is stored in tenths: Read applies a factor of 0.1 and Write a factor of 10, so
        // the default 3 travels as the byte 30.
        result.StabilizationRange = reader.ReadByte().AsFloat(0.1f);
        result.StabilizationTime = reader.ReadByte();
        result.AutoMode = reader.ReadEnum<AutoMode>();
        result.JumpMode = reader.ReadEnum<JumpMode>();
        result.Units = reader.ReadEnum<Unit>();
        result.HistogramRange = reader.ReadByte();
        result.UniformityRange = reader.ReadByte();
        result.WeighingStart = WeighingStart.Read(ref reader);
        result.Gsm = Gsm.Read(ref reader, version);
        result.Backlight = reader.ReadEnum<Backlight>();
        // Only 11x layouts hold a battery byte; otherwise nothing is consumed and Battery is 0.
        result.Battery = version.Is11xVersion() ? reader.ReadByte() : (byte)0;
        result.Rs485 = Rs485.Read(ref reader);
        result.ComparisonFlock = reader.ReadByte();
        result.WeightCorrection = WeightCorrection.Read(ref reader);
        // Reserved bytes are consumed and discarded so that the checksum is read from its own
        // position.
        reader.ReadByteArray(version.Value(ReservedLength11x, ReservedLength15x));
        result.Checksum = reader.ReadByte();
        return result;
    }

    internal static void Write(Config self, ref SpanWriter writer)
    {
        // Unlike Read, Write takes its layout from the object's own Version, turned back into the
        // 16-bit value that is also written first.
        var version = self.Version.Parse();

        writer.WriteUInt16BigEndian(version);
        writer.WriteByte(self.Build);
        writer.WriteByte(self.HwVersion.GetHwVersion(version));
        // The identification number is written as zeros in both layouts, whatever
        // IdentificationNumber holds.
        if (version.Is11xVersion())
        {
            writer.WriteUInt16BigEndian(0);
        }
        else
        {
            writer.WriteByteArray(new byte[IdLength]);
        }
        writer.WriteByte(self.Language);
        writer.WriteByteArray(self.MarginAbove);
        writer.WriteByteArray(self.MarginBelow);
        writer.WriteByte(self.Filter);
        writer.WriteByte(self.StabilizationRange.AsByte(10f));
        writer.WriteByte(self.StabilizationTime);
        writer.WriteByte((byte)self.AutoMode);
        writer.WriteByte((byte)self.JumpMode);
        writer.WriteByte((byte)self.Units);
        writer.WriteByte(self.HistogramRange);
        writer.WriteByte(self.UniformityRange);
        WeighingStart.Write(self.WeighingStart, ref writer);
        Gsm.Write(self.Gsm, ref writer, version);
        writer.WriteByte((byte)self.Backlight);
        // Mirrors Read: only 11x layouts get a battery byte.
        if (version.Is11xVersion())
        {
            writer.WriteByte(self.Battery);
        }
        Rs485.Write(self.Rs485, ref writer);
        writer.WriteByte(self.ComparisonFlock);
        WeightCorrection.Write(self.WeightCorrection, ref writer);
        // The reserved area is written as zeros of the version's length, so reserved bytes that
        // were read are not kept.
        writer.WriteByteArray(new byte[version.Value(ReservedLength11x, ReservedLength15x)]);
        // CheckSum gets offset 0 and Size(version) - 1, the length of everything before this final
        // byte. Because it starts at 0, Config has to be first in the writer's buffer, which is
        // how ConfigSection.Write orders it.
        writer.WriteByte(writer.CheckSum(0, Size(version) - 1));
    }
}
