/*
 * Wraps one weighing's stored data together with its computed statistics and supplies orderings
 * for sorting weighings. Sample-based weighings derive their results from the sample list through
 * RecalculateResults. Manual weighings receive ready-made results and answer time queries from
 * their ALL-flag result. A unit change converts either the samples, followed by a recompute, or
 * the stored results, and in both cases writes the new units into the scale config.
 */
using System;
using System.IO;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    public class Weighing
    {
        public WeighingData WeighingData { get; }
        public WeighingResults WeighingResults { get; private set; }
        public FlockData FlockData;

        /// <summary>
        /// Constructor used for result type manual
        /// </summary>
        /// <param name="weighingData"></param>
        /// <param name="weighingResults"></param>
        public Weighing(WeighingData weighingData, WeighingResults weighingResults)
        {
            WeighingData = weighingData;
            WeighingResults = weighingResults;

            // Manual weighings carry no samples, so an empty list replaces the one passed in; a
            // null weighingData is left as it is.
            if(weighingData != null) WeighingData.SampleList = new SampleList();
        }

        public Weighing(WeighingData weighingData)
        {
            WeighingData = weighingData;

            // Results are always derived here, so weighingData, its SampleList and its ScaleConfig
            // must be non-null.
            RecalculateResults();
        }

        public DateTime GetMinDateTime()
        {
            // A manual weighing has no sample timestamps, so its start comes from the ALL result;
            // otherwise the earliest sample time is used.
            if (WeighingData.ResultType == ResultType.MANUAL) return GetMinDateTime(new FlagItem(Syvilin.Bat1.Models.Statistics.FilterFlag.ALL));
            return WeighingData.SampleList.MinDateTime;
        }

        public DateTime GetMinDateTime(FlagItem flag)
        {
            StatisticResult result = WeighingResults.GetResult(flag);
            // Returns DateTime.MinValue when the flag has no result, which places such weighings
            // first in CompareByTime.
            if (result != null) return result.WeighingStarted;
            return DateTime.MinValue;
        }

        public DateTime GetMaxDateTime(FlagItem flag)
        {
            // A manual weighing is treated as lasting one hour from its start.
            if (WeighingData.ResultType == ResultType.MANUAL) return GetMinDateTime(flag).AddHours(1);
            return WeighingData.SampleList.MaxDateTime;
        }

        public void RecalculateResults()
        {
            // Replaces the results object entirely, rebuilding the flags and statistics with the
            // config's uniformity range, histogram and current units.
            WeighingResults = new WeighingResults(WeighingData.SampleList, WeighingData.ScaleConfig.StatisticConfig.UniformityRange, WeighingData.ScaleConfig.StatisticConfig.Histogram, WeighingData.ScaleConfig.Units.Units);
            WeighingResults.ComputeFleshingScoreStatistics();
        }

        public void ChangeUnits(WeightUnits units)
        {
            WeightUnits oldUnits = WeighingData.ScaleConfig.Units.Units;
            if (oldUnits == units) return;

            // Manual results have no samples to recompute from, so the stored statistics are
            // converted in place.
            if (WeighingData.ResultType == ResultType.MANUAL)
            {
                WeighingResults.ChangeUnits(oldUnits, units);
                WeighingData.ScaleConfig.SetNewUnits(units);
            }
            else
            {
                WeighingData.SampleList.Convert(oldUnits, units);
                // The config must hold the new units before RecalculateResults runs, because the
                // recompute reads its units from the config.
                WeighingData.ScaleConfig.SetNewUnits(units);
                RecalculateResults();
            }
        }

        /// <summary>
        /// Orders by start time, then file name, then scale name, with culture-sensitive CompareTo,
        /// and normalises each outcome to -1, 0 or 1.
        /// </summary>
        public static int CompareByTime(Weighing x, Weighing y)
        {
            DateTime xMin = x.GetMinDateTime();
            DateTime yMin = y.GetMinDateTime();

            if (xMin < yMin) return -1;
            if (yMin < xMin) return 1;

            int compareValue = x.WeighingData.File.Name.CompareTo(y.WeighingData.File.Name);
            if (compareValue < 0) return -1;
            if (compareValue > 0) return 1;

            compareValue = x.WeighingData.ScaleConfig.ScaleName.CompareTo(y.WeighingData.ScaleConfig.ScaleName);

            if (compareValue < 0) return -1;
            if (compareValue > 0) return 1;
            return 0;
        }

        /// <summary>
        /// Orders by flock day and falls back to CompareByTime when the days are equal.
        /// </summary>
        public static int CompareByFlockDay(Weighing x, Weighing y)
        {
            int xDay = x.FlockData.Day;
            int yDay = y.FlockData.Day;
            if (xDay < yDay) return -1;
            if (yDay < xDay) return 1;
            return CompareByTime(x, y);
        }
    }
}
