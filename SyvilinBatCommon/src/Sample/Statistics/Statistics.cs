using System;

namespace Syvilin.Bat.Common.Sample.Statistics
{
    /// <summary>
    /// Results of one weighing day for one sex.
    /// </summary>
    public class Statistics
    {
        /// <summary>
        /// Also held by StatisticSample; nothing here keeps the two day numbers equal.
        /// </summary>
        public int DayNumber { get; set; }

        public DateTimeOffset DateOfTheDay { get; set; }

        public int Count { get; set; }

        public float Average { get; set; }

        public float LastAverage { get; set; }

        public float Target { get; set; }

        public float Sigma { get; set; }

        public float Cv { get; set; }

        public int Uniformity { get; set; }

        public Histogram Histogram { get; set; }
    }
}
