using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat.Common.Sample.Statistics
{
    /// <summary>
    /// A scale's statistics of one day, per sex; MaleData is null when the scale does not weigh
    /// the sexes apart. Weights are in Unit.
    /// </summary>
    public class StatisticSample : TimeSample
    {
        public string ScaleName { get; set; }

        public int ScaleNumber { get; set; }

        public string PhoneNumber { get; set; }

        public int DayNumber { get; set; }

        public WeightUnits Unit { get; set; }

        public StatData FemaleData { get; set; }

        public StatData MaleData { get; set; }
    }
}
