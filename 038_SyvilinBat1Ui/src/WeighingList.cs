/*
 * Gathers weighings into one set and merges their flags, weight units and source files as each is
 * added. It then works out combined statistics in one of two ways. If any weighing holds manual
 * results, each flag's results are summed into count-weighted averages. Otherwise the raw samples
 * of all weighings are pooled into a single WeighingResults. The usual order is Add for each
 * weighing, then CalculateTotalStatistics, and Clear empties every collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bat1;
using Bat1.Config;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Ui
{
    public class WeighingList : WeighingFlag
    {
        public List<Weighing> List { get; } = new List<Weighing>();

        public List<NameNote> FileList { get; } = new List<NameNote>();

        /// <summary>
        /// Assigned only by CalculateTotalStatistics; an empty List leaves it unchanged, and Clear
        /// does not reset it.
        /// </summary>
        public WeighingResults TotalstatisticResults { get; private set; }

        public List<WeightUnits> UnitsList { get; } = new List<WeightUnits>();

        /// <summary>
        /// Becomes true once any added weighing has a MANUAL result type, and only Clear resets it
        /// to false.
        /// </summary>
        public bool ContainsManualResults { get; private set; }


        public WeighingList()
        {
            // Every list starts with the WEIGHING_MODE_ALL flag, with an empty name.
            AddFlag(FilterFlag.WEIGHING_MODE_ALL, "");

            ContainsManualResults = false;
        }

        private void AddUnits(WeightUnits units)
        {
            if (!UnitsList.Contains(units))
            {
                UnitsList.Add(units);
            }
        }

        public void Add(Weighing weighing)
        {
            // A null weighing is ignored; a weighing added twice is stored twice in List.
            if (weighing == null)
                return;

            List.Add(weighing);

            var categories = weighing.WeighingData.ScaleConfig.WeighingConfig.WeightSorting.Categories;
            // Category names come from the file's config when file parameters are enabled, and
            // from the scale's config otherwise.
            if (weighing.WeighingData.ScaleConfig.EnableFileParameters)
            {
                categories = weighing.WeighingData.File.FileConfig.WeighingConfig.WeightSorting.Categories;
            }

            foreach (var flag in weighing.WeighingResults.FlagList)
            {
                // A category flag with an empty name takes the name of the category at its index;
                // an index past the category count makes ElementAt throw.
                if(flag.IsCategoryFlag && flag.Name.Equals(""))
                {
                    flag.Name = categories.ElementAt(flag.GetCategoryIndex()).Name;
                }

                AddFlag(flag);
            }

            // The flag list is sorted again after every Add.
            SortFlagList();

            AddUnits(weighing.WeighingData.ScaleConfig.Units.Units);

            // List.Contains removes duplicate files, and the list is sorted by name after each
            // Add.
            if (!FileList.Contains(weighing.WeighingData.File))
            {
                FileList.Add(weighing.WeighingData.File);
            }

            FileList.Sort(NameNote.CompareByName);

            if (weighing.WeighingData.ResultType == ResultType.MANUAL)
            {
                ContainsManualResults = true;
            }
        }

        public void Sort()
        {
            List.Sort(Weighing.CompareByTime);
        }

        public void SortByFlockDay()
        {
            List.Sort(Weighing.CompareByFlockDay);
        }

        /// <summary>
        /// Also clears the flags inherited from WeighingFlag, including the WEIGHING_MODE_ALL flag
        /// added in the constructor.
        /// </summary>
        public void Clear()
        {
            List.Clear();
            FlagList.Clear();
            UnitsList.Clear();
            FileList.Clear();

            ContainsManualResults = false;
        }

        /// <summary>
        /// Plain mean over weighings that have a result for the flag; speeds 100 and 200 give 150,
        /// and no results gives 0.
        /// </summary>
        private double CalculateAverageWeighingSpeed(Library.Device.Models.Flag.FlagItem flag)
        {
            int count = 0;

            double sum = 0;

            foreach (Weighing weighing in List)
            {
                Library.Device.Models.StatisticResult result = weighing.WeighingResults.GetResult(flag);
                if (result != null)
                {
                    sum += result.WeighingSpeed;
                    count++;
                }
            }

            if (count == 0) return 0;

            return sum / count;
        }

        public void CalculateTotalStatistics()
        {
            if (List.Count == 0)
                return;

            // These defaults stay in place when every weighing is manual.
            int maxDeviation = 10;
            HistogramConfig histogram = new HistogramConfig { Mode = HistogramMode.VAL, Range = 30 };
            WeightUnits units = WeightUnits.G;

            foreach (Weighing weighing in List)
            {
                // Units are set before the manual check, so they end up as the units of the first
                // non-manual weighing, or of the last weighing if all are manual.
                units = weighing.WeighingData.ScaleConfig.Units.Units;

                if (weighing.WeighingData.ResultType != ResultType.MANUAL)
                {
                    maxDeviation = weighing.WeighingData.ScaleConfig.StatisticConfig.UniformityRange;
                    histogram = weighing.WeighingData.ScaleConfig.StatisticConfig.Histogram;
                    break;
                }
            }

            // If file list contains manual results, sun all results instead of calculating them from the samples.
            // Sampling is not used for manual results.
            if (ContainsManualResults)
            {
                // Sum results
                List<StatisticResult> list = new List<StatisticResult>();
                foreach (FlagItem flag in FlagList)
                {
                    // Count-weighted mean: 10 birds at 2.0 and 30 at 3.0 give (20 + 90) / 40 =
                    // 2.75.
                    double averageWeighted = 0;
                    int totalCount = 0;

                    // Keeps the earliest start time; it stays DateTime.MaxValue if no weighing has
                    // a result for this flag.
                    DateTime weighingStarted = DateTime.MaxValue;

                    foreach (Weighing weighing in List)
                    {
                        StatisticResult result = weighing.WeighingResults.GetResult(flag);
                        if (result != null)
                        {
                            averageWeighted += result.Count * (double)result.ExactAverage;
                            totalCount += result.Count;

                            if (result.WeighingStarted < weighingStarted)
                            {
                                weighingStarted = result.WeighingStarted;
                            }
                        }
                    }

                    // With no results the average stays 0 instead of dividing by zero.
                    if (totalCount != 0)
                    {
                        averageWeighted /= totalCount;
                    }

                    // Only the count, average and start time are known for summed results, so the
                    // other statistic fields are 0.
                    list.Add(
                        new StatisticResult(
                            flag,
                            totalCount,
                            (float)averageWeighted,
                            0,
                            0,
                            0,
                            weighingStarted)
                    );
                }

                TotalstatisticResults = new WeighingResults(list);
            }
            else
            {
                SampleList sampleList = new SampleList();

                float minWeight = float.MaxValue;
                float maxWeight = float.MinValue;

                foreach (Weighing weighing in List)
                {
                    // First rewinds the sample cursor, and each Read moves it forward until it
                    // returns false.
                    weighing.WeighingData.SampleList.First();
                    while (weighing.WeighingData.SampleList.Read())
                    {
                        sampleList.Add(weighing.WeighingData.SampleList.Sample);

                        float weight = weighing.WeighingData.SampleList.Sample.Weight;
                        if (weight < minWeight)
                            minWeight = weight;
                        if (weight > maxWeight)
                            maxWeight = weight;
                    }
                }

                // The histogram range is only adjusted when there are at least two samples.
                if (sampleList.Count > 1)
                {
                    StatisticResult tmp = new StatisticResult(sampleList, new FlagItem(FilterFlag.WEIGHING_MODE_ALL), maxDeviation, histogram, units);
                    float weighRange = (maxWeight - minWeight) / 2;

                    // The range is set on a copy, so the scale config of the weighing keeps its
                    // own value.
                    histogram = new HistogramConfig { Mode = histogram.Mode, Step = histogram.Step };
                    // Half the weight spread as a percent of the mean: min 1.0 and max 3.0 give
                    // spread 1.0, and with mean 2.0 the range is 100 * 1.0 / 2.0 = 50.
                    histogram.Range = (int)(100 * weighRange / tmp.Average);

                    if (histogram.Range == 0)
                    {
                        // A range that rounds down to 0 falls back to 30.
                        histogram.Range = 30;
                    }
                }

                TotalstatisticResults = new WeighingResults(sampleList, maxDeviation, histogram, units);
                // Pooled samples carry no speed, so each flag gets the mean of its per-weighing
                // speeds.
                foreach (FlagItem flag in FlagList)
                {
                    TotalstatisticResults.SetWeighingSpeed(flag, CalculateAverageWeighingSpeed(flag));
                }
            }
        }

        public void RecalculateResults()
        {
            foreach (Weighing weighing in List)
            {
                weighing.RecalculateResults();
            }
        }

        public void ChangeUnits(WeightUnits units)
        {
            // Skipped only when every weighing already uses the requested unit, meaning the unit
            // list holds exactly that one unit.
            if (UnitsList.Count == 1 && UnitsList[0] == units)
                return;

            foreach (Weighing weighing in List)
            {
                weighing.ChangeUnits(units);
            }
        }

        /// <summary>
        /// Returns true for empty result set
        /// </summary>
        public bool ContainsOnlyFlagNone()
        {
            // Also true when the flag list is empty, because the loop never finds a flag other
            // than None or WEIGHING_MODE_ALL.
            foreach (FlagItem flag in FlagList)
            {
                if (flag.Index != FilterFlag.None && flag.Index != FilterFlag.WEIGHING_MODE_ALL)
                    return false;
            }
            return true;
        }


        public DateTime GetMinDateTime(Library.Device.Models.Flag.FlagItem flag)
        {
            // Weighings that return DateTime.MinValue are skipped; if no date is found,
            // DateTime.MaxValue is returned.
            DateTime minDateTime = DateTime.MaxValue;
            foreach (Weighing weighing in List)
            {
                DateTime dateTime = weighing.GetMinDateTime(flag);
                if (dateTime != DateTime.MinValue && dateTime < minDateTime)
                    minDateTime = dateTime;
            }
            return minDateTime;
        }

        public DateTime GetMaxDateTime(Library.Device.Models.Flag.FlagItem flag)
        {
            // DateTime.MinValue marks "no date"; if every weighing returns it, DateTime.MinValue
            // is returned.
            DateTime maxDateTime = DateTime.MinValue;
            foreach (Weighing weighing in List)
            {
                DateTime dateTime = weighing.GetMaxDateTime(flag);
                if (dateTime != DateTime.MinValue && dateTime > maxDateTime)
                    maxDateTime = dateTime;
            }
            return maxDateTime;
        }
    }
}
