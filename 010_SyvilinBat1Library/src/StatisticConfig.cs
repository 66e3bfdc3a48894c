/*
 * Pairs a uniformity range with the histogram settings used for statistics.
 */
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library
{
    public struct StatisticConfig
    {
        public int UniformityRange { get; set; }
        public HistogramConfig Histogram { get; set; }
    }
}
