/*
 * Decodes the whole memory image: a 4096-byte block holding the ConfigSection plus unused padding,
 * followed by 371 daily archive blocks of 5614 bytes each.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class Flash
{
    internal const int ArchiveDays = 371;

    internal const int ConfigSectionSize = 4096;

    public ConfigSection ConfigSection { get; private set; } = new ConfigSection();

    private ArchiveDailyInfo[] archiveDailyInfos = new ArchiveDailyInfo[ArchiveDays];

    /// <summary>
    /// Array.Clone makes a shallow copy: callers can replace entries without affecting this object,
    /// but the ArchiveDailyInfo instances themselves are shared.
    /// </summary>
    public ArchiveDailyInfo[] GetArchiveDailyInfos() => (ArchiveDailyInfo[])archiveDailyInfos.Clone();

    /// <summary>
    /// Stores the caller's array itself, without copying it or checking its length.
    /// </summary>
    public void SetArchiveDailyInfos(ArchiveDailyInfo[] archives) => archiveDailyInfos = archives;

    internal static int ReservedSize(ushort version) => ConfigSectionSize - ConfigSection.Size(version);

    /// <summary>
    /// ConfigSection.Size plus ReservedSize is always 4096, so this comes to 4096 + 371 × 5614 =
    /// 2,086,890 bytes for every version.
    /// </summary>
    internal static int Size(ushort version) => ConfigSection.Size(version)
                                                  + ReservedSize(version)
                                                  + ArchiveDailyInfo.Size() * ArchiveDays;

    internal static Flash Read(ref SpanReader reader, ushort version)
    {
        var result = new Flash
        {
            ConfigSection = ConfigSection.Read(ref reader, version)
        };

        // Skip Unknown data inside chunk of ConfigSection size
        reader.Advance(ReservedSize(version));

        var archiveDailyInfos = new ArchiveDailyInfo[ArchiveDays];
        for (int i = 0; i < ArchiveDays; i++)
        {
            archiveDailyInfos[i] = ArchiveDailyInfo.Read(ref reader);
        }

        result.SetArchiveDailyInfos(archiveDailyInfos);
        return result;
    }
}
