/*
 * Builds a sensors-API statistic body from a statistic sample. The body holds one scale whose
 * flock carries female and male daily statistics, with weights converted from the sample's unit to
 * grams. The sample map calls the per-sex map, which calls the histogram map, which passes its
 * gram-converted center and step size on to the steps map. A null sample or null sex data produces
 * null rather than an empty object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api.Common.Models;
using NLog;
using Sensors.Api.Models;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Common.Units.Conversion;
using Flock = Sensors.Api.Models.Flock;
using Histogram = Syvilin.Bat.Common.Sample.Statistics.Histogram;
using StatisticBody = Sensors.Api.Models.StatisticBody;

namespace Repository.Web.Extensions
{
    public static class MapStatisticSample
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The guid becomes the scale Id, and the body is stamped with local time, not UTC.
        /// </summary>
        public static StatisticBody Map(this StatisticSample sample, Guid guid)
        {
            if (sample == null)
            {
                return null;
            }

            var body = new StatisticBody
            {
                DateTime = DateTime.Now,
                Version = 1,
                Scales = new List<Scale>
                {
                    new Scale
                    {
                        Day = sample.DayNumber,
                        DisplayName = sample.ScaleName ?? sample.ScaleNumber.ToString(),
                        Id = guid,
                        Flock = new Flock
                        {
                            Females = sample.FemaleData.Map(sample.Unit),
                            Males = sample.MaleData.Map(sample.Unit)
                        }
                    }
                }
            };


            return body;
        }

        public static SexStats Map(this StatData stats, WeightUnits unit)
        {
            if (stats == null)
            {
                return null;
            }

            var sexStats = new SexStats
            {
                Stats = new List<DailyStats>
                {
                    new DailyStats
                    {
                        Day = stats.DayNumber,
                        Average = (int) Math.Round(ConvertWeight.Convert((double) stats.Average, unit, WeightUnits.gram)),
                        Count = stats.Count,
                        Cv = stats.Cv,
                        DateTime = stats.DateOfTheDay,
                        Gain = (int) Math.Round(ConvertWeight.Convert((double) stats.Gain, unit, WeightUnits.gram)),
                        Sig = (int) Math.Round(ConvertWeight.Convert((double) stats.Sigma, unit, WeightUnits.gram)),
                        Uni = stats.Uniformity,
                        Histogram = stats.Histogram?.Map(unit)
                    }
                }
            };
            return sexStats;
        }

        /// <summary>
        /// Requires a non-null histogram, which is why the caller invokes this through a
        /// null-conditional.
        /// </summary>
        private static Api.Common.Models.Histogram Map(this Histogram histogram, WeightUnits unit)
        {
            // Center and step size are truncated toward zero after conversion, not rounded like
            // the averages.
            var center = (int) ConvertWeight.Convert((double) histogram.Center, unit, WeightUnits.gram);
            var stepSize = (int) ConvertWeight.Convert((double) histogram.StepsSize, unit, WeightUnits.gram);

            var histo = new Api.Common.Models.Histogram
            {
                Center = center,
                StepsCount = histogram.StepsCount,
                StepSize = stepSize,
                Steps = histogram.Steps?.Map(center, stepSize, histogram.StepsCount)
            };

            return histo;
        }

        private static System.Collections.Generic.Dictionary<int, int> Map(
            this System.Collections.Generic.Dictionary<int, int> steps, int center, int stepSize, int stepsCount)
        {
            var newSteps = new System.Collections.Generic.Dictionary<int, int>();
            // This is the zero-based index of the middle bin: stepsCount 5 gives ceil(2.5)-1 = 2,
            // and 4 gives ceil(2)-1 = 1.
            var middle = (int) Math.Ceiling(stepsCount / 2.0) - 1;

            // Bins with a count of zero or less are dropped.
            foreach (var pair in steps.Where(w => w.Value > 0))
            {
                // This turns the bin index into a gram weight: with center 2000, step 50 and
                // middle 2, index 0 maps to 1900 and index 4 to 2100.
                var key = center + (pair.Key - middle) * stepSize;
                if (!newSteps.ContainsKey(key))
                {
                    newSteps.Add(key, pair.Value);
                }
                else
                {
                    // Keys collide only when step sizes map to the same weight, for example when
                    // stepSize truncates to 0; the first count is kept and later ones are
                    // discarded.
                    logger.Warn("Histogram contains same step multiple times."
                                + $"(weight step:{key}|center:{center}|step size:{stepSize}|steps count:{stepsCount})");
                }
            }

            return newSteps;
        }
    }
}
