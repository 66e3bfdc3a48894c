/*
 * Accumulates float samples as a raw list plus a running sum and sum of squares, and derives mean,
 * sample standard deviation, coefficient of variation, uniformity and histograms from them. Add
 * updates all three together and Clear resets them, so results built from samples cover everything
 * added since the last Clear. Average and Sigma use only the sums, while Uniformity and the
 * sample-based CalculateHistogram walk the stored list. Histogram steps are raised to an entry of
 * a fixed gram table before slot centres are laid out around the average.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bat1.Config;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library.Statistics
{
    public class Statistics
    {
        private const float Tolerance = 0.0000001f;
        private const float Transfer = 0.1f;
        private const int MinimumSlots = 3;
        private const float UniformityMaximum = 100;
        /// <summary>
        /// Ascending candidate steps in grams; NormalizedStepInGrams returns the first entry not
        /// below the requested step.
        /// </summary>
        private readonly int[] normalizedStepsG = { 1, 2, 5, 10, 15, 20, 25, 30, 40, 50, 60, 70, 80, 90, 100, 150, 200, 250, 300, 400, 500, 600, 700, 800, 900, 1000 };

        private float xSum;
        private float x2Sum;
        private readonly List<float> valueList = new List<float>();

        public Statistics()
        {
            Clear();
        }

        public void Clear()
        {
            valueList.Clear();
            xSum = 0.0f;
            x2Sum = 0.0f;
        }

        public void Add(float value)
        {
            valueList.Add(value);
            xSum = xSum + value;
            x2Sum = x2Sum + value * value;
        }

        public int Count()
        {
            return valueList.Count;
        }

        public float Average()
        {
            if (Count() != 0)
            {
                return xSum / Count();
            }

            return 0.0f;
        }

        public float Sigma()
        {
            if (Count() <= 1)
            {
                return 0.0f;
            }

            // Sample standard deviation from the sums: sqrt((x2Sum - xSum²/n)/(n-1)), e.g. values
            // 2 and 4 give xSum 6, x2Sum 20, 20-36/2=2, sqrt(2/1)≈1.414.
            var calculateNumber = xSum * xSum / Count();
            // Float rounding can leave a small negative difference, and Math.Sqrt of a negative
            // would return NaN, so it is clamped to 0.
            calculateNumber = Math.Max(0, x2Sum - calculateNumber);
            return (float)(Math.Sqrt((1.0f / (Count() - 1)) * calculateNumber));
        }

        public float Variation(float average, float sigma)
        {
            return GetCv(average, sigma);
        }

        /// <summary>
        /// Coefficient of variation in percent, e.g. sigma 5 and average 50 give 10; an average
        /// within Tolerance of zero returns 0 rather than dividing.
        /// </summary>
        public static float GetCv(float average, float sigma)
        {
            if (Math.Abs(average) < Tolerance)
            {
                return 0.0f;
            }

            return (sigma / average) * UniformityMaximum;
        }

        public static float ConvertUniformity(float uniformity)
        {
            return uniformity * Transfer;
        }

        /// <summary>
        /// Percentage of samples inside ±range percent of average, with both bounds inclusive, e.g.
        /// average 2000 and range 10 give 1800..2200, and 8 of 10 inside gives 80; an empty list
        /// gives 100.
        /// </summary>
        public float Uniformity(int range, float average)
        {
            if (Count() == 0)
            {
                return UniformityMaximum;
            }

            var lowLimit = average * (100 - range) / UniformityMaximum;
            var highLimit = average * (100 + range) / UniformityMaximum;
            var inLimit = 0;
            var outLimit = 0;
            foreach (var i in valueList)
            {
                if (i < lowLimit || i > highLimit)
                {
                    outLimit = outLimit + 1;
                }
                else
                {
                    inLimit = inLimit + 1;
                }
            }

            return UniformityMaximum * inLimit / (inLimit + outLimit);
        }

        #region Histogram

        public Histogram CalculateHistogram(HistogramConfig histogramConfig, WeightUnits units, int slotsCount)
        {
            if (slotsCount < MinimumSlots)
            {
                throw new System.Exception($"Histogram must have minimum {MinimumSlots} slots!");
            }
            var histogram = new Histogram(slotsCount);
            var average = Average();
            float step;
            if (histogramConfig.Mode == HistogramMode.FixedRange)
            {
                // For example, average 2000, Range 10 and 8 slots give 2000*4*10/(100*8) = 100.
                step = average * 4 * histogramConfig.Range / (100 * slotsCount);
            }
            else
            {
                step = (float)histogramConfig.Step;
            }
            step = NormalizeStep(step, units);
            histogram.Step = step;
            // Rounds the average to the nearest multiple of step so the centre slot sits on the
            // step grid, e.g. 2030 with step 100 becomes 2080/100 = 20.8, truncated to 20, so
            // 2000.
            average = average + step / 2.0f;
            average = (int)(average / step);
            average = average * step;

            FillInHistogram(histogram.Values, average, step, slotsCount);

            // Slot 0 takes every value below the lower edge of slot 1, and the last slot takes
            // every value above the upper edge of the second-to-last slot. Each other value goes
            // to the first inner slot whose upper edge (centre + step/2) exceeds it.
            foreach (var value in valueList)
            {
                if (value < histogram.Values[1] - step / 2.0)
                {
                    histogram.Counts[0]++;
                }
                else if (value > histogram.Values[slotsCount - 2] + step / 2.0)
                {
                    histogram.Counts[slotsCount - 1]++;
                }
                else
                {
                    for (var i = 1; i < slotsCount - 1; i++)
                    {
                        if (value < histogram.Values[i] + step / 2.0)
                        {
                            histogram.Counts[i]++;
                            break;
                        }
                    }
                }
            }

            return histogram;
        }

        /// <summary>
        /// Builds a histogram from per-slot counts that are already known, truncating each to int;
        /// centres are laid out around the given average without snapping or step normalization.
        /// </summary>
        public Histogram CalculateHistogram(List<float> slots, float average, float histogramStep)
        {
            if (slots.Count < MinimumSlots)
            {
                throw new System.Exception($"Histogram must have minimum at least {MinimumSlots} slots");
            }
            var histogram = new Histogram(slots.Count) {Step = histogramStep};
            FillInHistogram(histogram.Values, average, histogramStep, slots.Count);
            histogram.Counts = slots.Select(i => (int)i).ToArray();
            return histogram;
        }

        private void FillInHistogram(float[] values, float average, float step, int slotsCount)
        {
            if (values.Length < slotsCount)
            {
                throw new System.ArgumentOutOfRangeException($"Histogram values have less number of values: {values.Length} than histogram needs: {slotsCount}");
            }
            values[0] = CalculateHistogramFirstColumn(average, step, slotsCount);
            for (var i = 1; i < slotsCount; i++)
            {
                values[i] = values[i - 1] + step;
            }
        }

        /// <summary>
        /// Places centres symmetrically about average, e.g. step 100 and average 2000 give 1650 for
        /// 8 slots and 1700 for 7. A negative start is clamped to 0, which shifts every centre
        /// upward off that symmetry.
        /// </summary>
        private float CalculateHistogramFirstColumn(float average, float step, int slotsCount)
        {
            float firstValue;
            if (slotsCount % 2 == 0)
            {
                firstValue = average - ((slotsCount / 2.0f) - 0.5f) * step;
            }
            else
            {
                firstValue = average - ((slotsCount - 1.0f) / 2.0f) * step;
            }
            if (firstValue < 0)
            {
                firstValue = 0;
            }
            return firstValue;
        }

        /// <summary>
        /// For example, 33 returns 40; steps above 1000 match no entry and are returned truncated,
        /// so 1234.7 gives 1234.
        /// </summary>
        private int NormalizedStepInGrams(float step)
        {
            foreach (var normalizedStep in normalizedStepsG.Where(t => step <= t))
            {
                return normalizedStep;
            }

            return (int)step;
        }

        /// <summary>
        /// Any unit other than grams is scaled by 1000 into the gram table and back after; gram
        /// steps are normalized as they are.
        /// </summary>
        private float NormalizeStep(float step, WeightUnits units)
        {
            // For example, 0.033 in a non-gram unit becomes 33, is raised to 40, and returns as
            // 0.04.
            var stepInGrams = units != WeightUnits.Grams ? 1000 * step : step;
            stepInGrams = NormalizedStepInGrams(stepInGrams);
            step = units != WeightUnits.Grams ? stepInGrams / 1000 : stepInGrams;
            return step;
        }
#endregion
    }
}
