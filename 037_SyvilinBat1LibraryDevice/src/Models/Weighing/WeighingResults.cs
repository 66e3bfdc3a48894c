/*
 * Builds per-flag weighing statistics either from raw samples or from results that were already
 * computed. Both constructors first collect the flags present, add the matching group flags and
 * ALL, and sort the flags by index. The sample constructor then computes one StatisticResult per
 * flag, while the list constructor keeps the given results and appends total results for the
 * higher flags. GetResult finds a flag by equality, or by name for category and fleshing-score
 * flags. Fleshing-score averaging is a separate step that writes only to the ALL and
 * FLESHING_SCORE results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syvilin.Bat.Common.Statistics;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Models;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    public class WeighingResults : WeighingFlag
    {
        public List<StatisticResult> StatisticResultList { get; } = new List<StatisticResult>();

        public WeighingResults(SampleList sampleList, int uniformityRange, HistogramConfig histogramConfig, WeightUnits units)
        {
            sampleList.First();
            // Every sample returned by Read adds its flag; AddFlag skips repeats, so the list ends
            // with one entry per distinct flag.
            while (sampleList.Read())
                AddFlag(sampleList.Sample.FlagItem);

            // Group flags are added before sorting and before the statistics loop, so each group
            // also gets its own StatisticResult.
            AddGroupFlags();
            SortFlagList();

            foreach (FlagItem flag in FlagList)
                StatisticResultList.Add(new StatisticResult(sampleList, flag, uniformityRange, histogramConfig, units));
        }

        /// <summary>
        /// Add group flags if some individual flags belong to that group
        /// </summary>
        private void AddGroupFlags()
        {
            if (FlagList.Exists(e => e.IsSexFlag)) AddFlag(FilterFlag.SEX);
            if (FlagList.Exists(e => e.IsLimitFlag)) AddFlag(FilterFlag.LIMIT);
            if (FlagList.Exists(e => e.IsCategoryFlag)) AddFlag(FilterFlag.CATEGORY_FLAGGED);
            if (FlagList.Exists(e => e.IsFleshingScoreFlag)) AddFlag(FilterFlag.FLESHING_SCORE);
            // ALL is added in every case, so even an empty sample list yields one flag and one
            // result.
            AddFlag(FilterFlag.ALL);
        }

        public void ComputeFleshingScoreStatistics()
        {
            // Proceeds only when every flag is a fleshing-score flag, ALL or FLESHING_SCORE; any
            // other flag leaves the averages unset.
            if (FlagList.FirstOrDefault(f => !f.IsFleshingScoreFlag && f.Index != FilterFlag.ALL && f.Index != FilterFlag.FLESHING_SCORE) != null) return;

            //Compute average
            int groupCount = 0;
            double weightedSum = 0;
            foreach (StatisticResult statistics in StatisticResultList)
            {
                if (statistics.Flag.Index != FilterFlag.ALL && statistics.Flag.Index != FilterFlag.FLESHING_SCORE)
                {
                    // Each score flag's name carries its numeric score; if any name fails to parse
                    // with the invariant culture, the method returns without assigning anything.
                    if (!double.TryParse(statistics.Flag.Name, NumberStyles.Any, CultureInfo.InvariantCulture, out double fleshingScore)) return;
                    groupCount += statistics.Count;
                    // Count-weighted sum: for example, 10 samples at score 2 and 30 at score 3
                    // give (20 + 90) / 40 = 2.75.
                    weightedSum += statistics.Count * fleshingScore;
                }
            }

            // The average goes only to the ALL and FLESHING_SCORE results, the two that span every
            // score group.
            foreach (StatisticResult statistic in StatisticResultList.Where(s => s.Flag.Index == FilterFlag.FLESHING_SCORE || s.Flag.Index == FilterFlag.ALL))
                statistic.AverageFleshingScore = (float)(weightedSum / groupCount);
        }

        //used by the aggregated search
        public WeighingResults(List<StatisticResult> statisticResultList)
        {
            // The given results are kept unchanged; no samples are read in this path.
            StatisticResultList.AddRange(statisticResultList);

            foreach (StatisticResult statistic in statisticResultList)
                AddFlag(statistic.Flag);

            AddGroupFlags();
            SortFlagList();

            // With a single input result, its full statistics, including sigma, cv and uniformity,
            // are copied into each total result.
            if (statisticResultList.Count == 1)
            {
                StatisticResult statistic = statisticResultList[0];
                AddTotalStatistics(statistic.Count, statistic.Average, statistic.Sigma, statistic.Cv, statistic.Uniformity, statistic.WeighingStarted);
                return;
            }

            int count = 0;
            float weightedSum = 0;
            DateTime min = DateTime.MaxValue;

            foreach (StatisticResult statistics in statisticResultList)
            {
                count += statistics.Count;
                // Averages are weighted by count using ExactAverage: for example, counts 2 and 3
                // with averages 1.0 and 2.0 give (2 + 6) / 5 = 1.6.
                weightedSum += statistics.ExactAverage * statistics.Count;

                if (statistics.WeighingStarted < min) min = statistics.WeighingStarted;
            }

            // When all counts are zero the sum is already 0, and skipping the division keeps the
            // average at 0.
            if (count != 0) weightedSum /= count;

            // Totals carry zero sigma, cv and uniformity, and their start time is the earliest
            // start among the inputs.
            AddTotalStatistics(count, weightedSum, 0, 0, 0, min);
        }

        private void AddTotalStatistics(int count, float average, float sigma, float cv, float uniformity, DateTime weighingStarted)
        {
            foreach (FlagItem flag in FlagList)
            {
                // Flags whose index compares below SEX get no total result here.
                if (flag.Index < FilterFlag.SEX) continue;
                StatisticResultList.Add(new StatisticResult(flag, count, average, sigma, cv, uniformity, weighingStarted));
            }
        }

        public StatisticResult GetResult(FlagItem flag)
        {
            // First looks for an entry equal to flag under FlagItem's == operator and returns that
            // flag's result, which may be null.
            if (FlagList.FirstOrDefault(f => f == flag) != null)
                return StatisticResultList.FirstOrDefault(result => result.Flag == flag);
            // A category or fleshing-score flag can be a different object carrying the same name,
            // so it is matched by name instead.
            if (flag.IsFleshingScoreFlag || flag.IsCategoryFlag)
            {
                FlagItem storedFlag = FlagList.FirstOrDefault(f => f.Name == flag.Name);
                if(storedFlag!=null)
                    return StatisticResultList.FirstOrDefault(result => result.Flag == storedFlag);
            }
            return null;
        }

        public void SetWeighingSpeed(FlagItem flag, double weighingSpeed)
        {
            StatisticResult result = GetResult(flag);
            // A flag without a result is ignored silently.
            if (result == null) return;
            result.WeighingSpeed = weighingSpeed;
        }

        public void ChangeUnits(WeightUnits oldUnits, WeightUnits newUnits)
        {
            foreach (var result in StatisticResultList)
            {
                result.ChangeUnits(oldUnits, newUnits);
            }
        }
    }
}
