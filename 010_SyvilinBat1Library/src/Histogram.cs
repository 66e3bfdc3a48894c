using Bat1.Config;
using Syvilin.Bat.Common.Units;

// Left out of the build: 015's HistogramConfig class is the one callers use.
#if BAT1_LIBRARY_HISTOGRAM_CONFIG
namespace Syvilin.Bat1.Library
{
    /// <summary>
    /// Settings for one histogram: Range is a percentage band around the average used in FixedRange
    /// mode, Step is used directly otherwise.
    /// </summary>
    public struct HistogramConfig
    {
        public HistogramMode Mode { get; set; }
        public int Range { get; set; }
        public double Step { get; set; }
    }
}
#endif

namespace Syvilin.Bat1.Library.Statistics
{
    public class Histogram
    {
        public int SlotsCount { get; private set; }
        public float[] Values { get; set; }
        public int[] Counts { get; set; }
        public float Step { get; set; }

        /// <summary>
        /// Values and Counts are allocated at slotsCount length and start zeroed; Step stays 0
        /// until a caller sets it.
        /// </summary>
        public Histogram(int slotsCount)
        {
            SlotsCount = slotsCount;
            Values = new float[slotsCount];
            Counts = new int[slotsCount];
            Step = 0;
        }
    }
}
