using Bat1.Config;
using Syvilin.Bat.Common.Units;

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
