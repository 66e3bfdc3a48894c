using System.Collections.Generic;

namespace Syvilin.Bat.Common.Sample.Statistics
{
    /// <summary>
    /// Histogram of one day's weights: StepsCount slots of StepsSize around Center, with Steps
    /// mapping a slot index to its bird count.
    /// </summary>
    public class Histogram
    {
        public float Center { get; set; }

        public float StepsSize { get; set; }

        public int StepsCount { get; set; }

        public Dictionary<int, int> Steps { get; set; }
    }
}
