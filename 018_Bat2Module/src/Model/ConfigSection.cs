/*
 * Combines the general settings, ten flock definitions and the calibration into one section, read
 * and written in that order. Its size is Config's size plus 10 × 253 bytes of flocks plus 13 bytes
 * of calibration.
 */
using System;

using SpanDex;

namespace Bat2.Module.Model;

public class ConfigSection
{
    internal const int FlockCount = 10;

    public Config Config { get; internal set; }

    public Flock[] Flocks { get; internal set; }

    public Calibration Calibration { get; private set; }

    /// <summary>
    /// The parameterless constructor uses the v16x layout. Flocks then holds ten null entries until
    /// Read fills them or Write swaps them for defaults.
    /// </summary>
    public ConfigSection() : this(Enums.ConfigVersion.v16x) { }
    public ConfigSection(Enums.ConfigVersion version)
    {
        Config = new Config(version);
        Flocks = new Flock[FlockCount];
        Calibration = new Calibration();
    }

    internal static int Size(ushort version) => Config.Size(version)
                                                  + Flock.Size() * FlockCount
                                                  + Calibration.Size();

    /// <summary>
    /// Returns null when no data is given; otherwise reads from the start of the array.
    /// </summary>
    internal static ConfigSection? Read(byte[]? data, ushort version)
    {
        if (data is not null)
        {
            var reader = new SpanReader(new ReadOnlySpan<byte>(data));
            return Read(ref reader, version);
        }

        return null;
    }
    internal static ConfigSection Read(ref SpanReader reader, ushort version)
    {
        return new ConfigSection
        {
            Config = Config.Read(ref reader, version),
            Flocks = ReadFlocks(ref reader),
            Calibration = Calibration.Read(ref reader),
        };
    }

    internal static Flock[] ReadFlocks(ref SpanReader reader)
    {
        var flocks = new Flock[FlockCount];

        for (int i = 0; i < flocks.Length; i++)
        {
            flocks[i] = Flock.Read(ref reader);
        }

        return flocks;
    }

    internal static void Write(ConfigSection self, ref SpanWriter writer)
    {
        Config.Write(self.Config, ref writer);
        // Always emits exactly FlockCount flocks: absent or null entries are written as default
        // flocks and entries past the tenth are ignored, so the section length never changes.
        for (int i = 0; i < FlockCount; i++)
        {
            var flock = self.Flocks.Length > i ? self.Flocks[i] : null;
            flock ??= new Flock();
            Flock.Write(flock, ref writer);
        }
        Calibration.Write(self.Calibration, ref writer);
    }
}
