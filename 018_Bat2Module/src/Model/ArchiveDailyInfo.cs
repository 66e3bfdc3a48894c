/*
 * Reads one day block: an Archive record followed by 1801 three-byte logger samples, 211 + 5403 =
 * 5614 bytes per Size.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class ArchiveDailyInfo
{
    internal const int LoggerSamples = 1801;

    public Archive Archive { get; private set; }

    public LoggerSample[] Samples { get; private set; }

    internal static int Size() => Archive.Size() + LoggerSample.Size() * LoggerSamples;

    internal static ArchiveDailyInfo Read(ref SpanReader reader)
    {
        var result = new ArchiveDailyInfo
        {
            Archive = Archive.Read(ref reader),
            Samples = new LoggerSample[LoggerSamples]
        };
        // Samples come after the Archive record in the byte layout, so they must be read after it.
        for (int i = 0; i < LoggerSamples; i++)
        {
            result.Samples[i] = LoggerSample.Read(ref reader);
        }

        return result;
    }
}
