/*
 * Checks the two BAT1 statistics classes against samples small enough to work out by hand:
 * average, sample standard deviation, coefficient of variation, uniformity and histograms. Each
 * test fills a fresh accumulator through Add and then reads the derived values, so every result
 * depends only on the values added in that test. The float-based Statistics and the double-based
 * StatisticCalculation are held to the same numbers where they share a case. This includes equal
 * weights, where the running sums could otherwise give a tiny negative variance.
 */
using System;
using Bat1.Config;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Models;
using Syvilin.Bat1.Models.Statistics;
using Xunit;
using Bat1Statistics = Syvilin.Bat1.Library.Statistics.Statistics;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 statistics of 010 (Statistics) and 015 (StatisticCalculation) on samples whose
    /// results are worked out by hand.
    /// </summary>
    public class Bat1StatisticsTests
    {
        [Fact]
        public void StatisticsGivesAverageSigmaCvAndUniformity()
        {
            var statistics = new Bat1Statistics();
            foreach (float weight in new[] { 1800f, 2000f, 2200f, 2400f })
            {
                statistics.Add(weight);
            }

            // Average 2100; squares of the deviations 90000 + 10000 + 10000 + 90000 over 3.
            Assert.Equal(4, statistics.Count());
            Assert.Equal(2100f, statistics.Average());
            // Sigma divides by n - 1, so sqrt(200000 / 3) ≈ 258.20, compared to two decimals.
            Assert.Equal(Math.Sqrt(200000 / 3.0), statistics.Sigma(), 2);
            // The coefficient of variation is sigma over average in percent: 258.20 / 2100 * 100 ≈
            // 12.295.
            Assert.Equal(12.295, statistics.Variation(2100f, statistics.Sigma()), 3);
            // Within 10 % of 2000 means 1800 to 2200, both limits counted.
            Assert.Equal(75f, statistics.Uniformity(10, 2000f));
        }

        [Fact]
        public void StatisticsHistogramInRangeModeCentresTheSlotsOnTheAverage()
        {
            var statistics = new Bat1Statistics();
            // These weights average exactly 2000, so the fixed range is centred on 2000 and the
            // slot arithmetic below stays whole.
            foreach (float weight in new[] { 1600f, 1970f, 2010f, 2020f, 2400f })
            {
                statistics.Add(weight);
            }

            // Step 2000 * 4 * 10 % / 10 slots = 80 g; slot centres 1640 to 2360.
            var histogram = statistics.CalculateHistogram(
                new HistogramConfig { Mode = HistogramMode.FixedRange, Range = 10 }, WeightUnits.Grams, 10);

            Assert.Equal(80f, histogram.Step);
            // The first centre is the average less four and a half steps: 2000 - 4.5 * 80 = 1640.
            Assert.Equal(1640f, histogram.Values[0]);
            Assert.Equal(2360f, histogram.Values[9]);
            // 1600 and 2400 sit on the outer slot edges and are counted in the first and last
            // slots. 1970 falls in the slot centred on 1960, and 2010 and 2020 fall in the one
            // centred on 2040.
            Assert.Equal(new[] { 1, 0, 0, 0, 1, 2, 0, 0, 0, 1 }, histogram.Counts);
        }

        [Fact]
        public void StatisticsHistogramStepInKilogramsIsRoundedUpToAnAllowedStep()
        {
            var statistics = new Bat1Statistics();
            statistics.Add(1.9f);
            statistics.Add(2.1f);

            // A requested step of 0.073 kg (73 g) is not an allowed step, so the next larger
            // allowed step, 80 g, is used and returned in kilograms.
            var histogram = statistics.CalculateHistogram(
                new HistogramConfig { Mode = HistogramMode.Step, Step = 0.073 }, WeightUnits.Kilograms, 5);

            // Compared to five decimals because 0.08 has no exact float value.
            Assert.Equal(0.08f, histogram.Step, 5);
        }

        [Fact]
        public void StatisticsHistogramNeedsThreeSlots()
        {
            var statistics = new Bat1Statistics();
            statistics.Add(2000f);

            // Assert.Throws matches the exact type, so this holds only if the plain Exception
            // class is thrown for fewer than three slots, not a subclass.
            Assert.Throws<Exception>(() => statistics.CalculateHistogram(new HistogramConfig { Mode = HistogramMode.Step, Step = 10 }, WeightUnits.Grams, 2));
        }

        [Fact]
        public void StatisticCalculationGivesAverageSigmaCvAndUniformity()
        {
            var calculation = new StatisticCalculation();
            foreach (double weight in new[] { 1.0, 1.2, 1.4, 1.6 })
            {
                calculation.Add(weight);
            }

            // Average 1.3; squares of the deviations 0.09 + 0.01 + 0.01 + 0.09 over 3.
            Assert.Equal(1.3, calculation.Average(), 10);
            // sqrt(0.2 / 3) ≈ 0.25820, the same spread as the gram case scaled down by 1000 with a
            // shift.
            Assert.Equal(Math.Sqrt(0.2 / 3), calculation.Sigma(), 6);
            // 0.25820 / 1.3 * 100 ≈ 19.861.
            Assert.Equal(19.861, StatisticCalculation.GetCv(calculation.Average(), calculation.Sigma()), 3);
            // Within 10 % of 1.3 means 1.17 to 1.43: 1.2 and 1.4.
            Assert.Equal(50, calculation.Uniformity(10, calculation.Average()));
        }

        [Fact]
        public void SigmaOfEqualWeightsIsZeroWhereRoundingLeavesANegativeSum()
        {
            // For three birds of 1.7 kg the running sums give sum(x^2) - sum(x)^2 / n just below zero.
            var calculation = new StatisticCalculation();
            var statistics = new Bat1Statistics();
            for (var i = 0; i < 3; i++)
            {
                calculation.Add(1.7);
                statistics.Add(1.7f);
            }

            // Zero here means the slightly negative sum is not passed to the square root, which
            // for a negative argument gives NaN.
            Assert.Equal(0, calculation.Sigma());
            Assert.Equal(0, statistics.Sigma());
        }

        [Fact]
        public void CutWeightKeepsTheLastShownThousandthOfAKilogram()
        {
            // 1.234f is stored as 1.23399997..., which truncated in double gave 1.233.
            Assert.Equal(1.234.ToString("N3"), DisplayFormat.CutWeight(1.234f, WeightUnits.Kilograms));
        }

        [Fact]
        public void StatisticCalculationHistogramInKilogramsUsesAStepFromTheGramTable()
        {
            var calculation = new StatisticCalculation();
            foreach (double weight in new[] { 1.6, 1.97, 2.01, 2.02, 2.4 })
            {
                calculation.Add(weight);
            }

            // Step 2.0 kg * 4 * 10 % / 10 slots = 0.08 kg, i.e. 80 g in the table.
            Histogram histogram = calculation.CalculateHistogram(
                new HistogramConfig { Mode = HistogramMode.Range, Range = 10 }, WeightUnits.Kilograms, 10);

            // The same weights as the gram histogram test, scaled to kilograms, give the same slot
            // counts.
            Assert.Equal(0.08, histogram.Step, 10);
            Assert.Equal(new[] { 1, 0, 0, 0, 1, 2, 0, 0, 0, 1 }, histogram.Counts);
        }
    }
}
