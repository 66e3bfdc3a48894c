using Syvilin.Bat.Common.Sample.Base;

namespace Syvilin.Bat.Collector.Models
{
    /// <summary>
    /// A day's statistics as shown: the average weight of the females, the males and of the birds whose sex is
    /// not told apart (grams); Value is the average of all of them.
    /// </summary>
    public class StatisticSample : TimeStampedSample
    {
        public int? FemaleValue { get; set; }

        public int? MaleValue { get; set; }

        public int? UndefinedValue { get; set; }
    }
}
