using System;
using System.Collections.Generic;
using System.Linq;
using Bat1.Config;
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat1.Models.Statistics
{
	public class StatisticCalculation
	{
		/// <summary>
		/// A float literal widened to double, so the tolerance is close to but not exactly 1e-7.
		/// </summary>
		private const double Tolerance = 0.0000001f;
		private const int MinimumSlots = 3;
		private const double UniformityMaximum = 100.0;
		private const int HistogramSlotCount = 39;

		/// <summary>
		/// Running sums of x and x squared let Average and Sigma avoid a second pass.
		/// </summary>
		private double xSum;
		private double x2Sum;
		/// <summary>
		/// Ascending step sizes in grams; a computed step is rounded up to the first entry that is
		/// at least as large.
		/// </summary>
		private readonly int[] normalizedStepsG =
		{
			1, 2, 5, 10, 15, 20, 25, 30, 40, 50, 60, 70, 80, 90, 100,
			150, 200, 250, 300, 400, 500, 600, 700, 800, 900, 1000
		};

		private readonly List<double> valueList = new List<double>();

		public StatisticCalculation()
		{
			Clear();
		}

		public void Clear()
		{
			valueList.Clear();
			xSum = 0;
			x2Sum = 0;
		}

		public void Add(double value)
		{
			valueList.Add(value);
			xSum += value;
			x2Sum += value * value;
		}

		public int Count()
		{
			return valueList.Count;
		}

		public double Average()
		{
			if (Count() == 0)
				return 0;
			return xSum / Count();
		}

		public double Sigma()
		{
			if (Count() <= 1) return 0;
			// Sample standard deviation with n-1: sqrt((sum(x^2) - sum(x)^2/n)/(n-1)). For 2, 4:
			// (20-18)/1 gives sqrt 2.
			double x = xSum * xSum / Count();
			x = Math.Max(0, x2Sum - x);
			return Math.Sqrt((1.0f / (Count() - 1)) * x);
		}

		/// <summary>
		/// Coefficient of variation in percent; a near-zero average gives 0 instead of dividing by
		/// zero.
		/// </summary>
		public static double GetCv(double average, double sigma)
		{
			if (Math.Abs(average) < Tolerance) return 0;
			return sigma / average * UniformityMaximum;
		}

		/// <summary>
		/// Percent of values within +-range percent of average. With average 1000 and range 10,
		/// 900..1100 counts as uniform.
		/// </summary>
		public double Uniformity(int range, double average)
		{
			if (Count() == 0)
				return UniformityMaximum;
			double xm = average * (100 - range) / UniformityMaximum;
			double xp = average * (100 + range) / UniformityMaximum;
			int count = 0;
			int negaCount = 0;
			foreach (double d in valueList)
			{
				if (d < xm || d > xp)
					++negaCount;
				else
					++count;
			}

			return UniformityMaximum * count / (count + negaCount);
		}

		public Histogram CalculateHistogram(HistogramConfig histogramConfig, WeightUnits units, int slotsCount)
		{
			// Needs at least two edge slots and one middle slot.
			if (slotsCount < MinimumSlots)
				throw new Exception($"Histogram must have minimum {MinimumSlots} slots!");

			var histogram = new Histogram(slotsCount);
			double average = Average();
			double step;
			if (histogramConfig.Mode == HistogramMode.Range)
				step = (average * 4.0 * histogramConfig.Range) / (100 * slotsCount);
			else
				step = histogramConfig.Step;
			step = NormalizeStep(step, units);
			histogram.Step = step;

			// Rounds the average to the nearest whole step so slot centres fall on step multiples.
			average += step / 2.0;
			average = (int)(average / step);
			average *= step;

			FillInHistogram(histogram.Values, average, step, slotsCount);

			// Slot values are centres; the first and last slots also catch every value beyond the
			// inner edges.
			double xm = histogram.Values.ElementAt(slotsCount - 2);
			double xp = histogram.Values.ElementAt(1);
			int[] counts = new int[slotsCount];
			foreach (var xv in valueList)
			{
				if (xv < xp - step / 2.0)
					counts[0]++;
				else if (xv > xm + step / 2.0)
					counts[slotsCount - 1]++;
				else
				{
					// Inner values go to the first slot whose upper edge (centre + step/2) lies
					// above them.
					for (int j = 1; j < slotsCount - 1; j++)
					{
						if (xv < histogram.Values.ElementAt(j) + step / 2.0)
						{
							counts[j]++;
							break;
						}
					}
				}
			}

			foreach (int c in counts)
				histogram.Counts.Add(c);
			return histogram;
		}

		/// <summary>
		/// Rebuilds a histogram from counts already made; slot entries are cast to int as counts.
		/// </summary>
		public static Histogram CalculateHistogram(ICollection<double> slots, double average, double histogramStep)
		{
			if (slots.Count < MinimumSlots)
				throw new Exception($"Histogram must have minimum at least {MinimumSlots} slots");

			var histogram = new Histogram(slots.Count)
			{
				Step = histogramStep
			};

			FillInHistogram(histogram.Values, average, histogramStep, slots.Count);

			var counts = (from i in slots select (int)i).ToList();
			foreach (int c in counts)
				histogram.Counts.Add(c);
			return histogram;
		}

		// Left out of the build with this folder's StatisticResult, which it returns.
#if BAT1_MODELS_STATISTIC_RESULT
		public StatisticResult Calculate(FilterFlag flag, IEnumerable<WeighingSample> samples, int uniformityRange, HistogramConfig histogramConfig)
		{
			var result = new StatisticResult {Flag = flag};

			// No samples gives a result with only Flag set.
			if (samples == null || !samples.Any())
				return result;

			// Reuses this instance, so earlier values are dropped first.
			Clear();

			var start = DateTime.MaxValue;
			var end = DateTime.MinValue;

			foreach (WeighingSample sample in samples.Where(i => CheckFlag(flag, i.Flag)))
			{
				Add(sample.Weight);
				if (sample.DateTime < start) start = sample.DateTime;
				if (sample.DateTime > end) end = sample.DateTime;
			}

			int count = Count();
			if (count == 0)
				return result;

			result.Count = count;
			result.Average = Average();
			result.Sigma = Sigma();
			result.Cv = GetCv(result.Average, result.Sigma);
			result.Uniformity = Uniformity(uniformityRange, result.Average);

			// Samples per hour; if all share one timestamp the speed is 1.
			var eta = end - start;
			result.WeighingSpeed =
				eta.TotalHours != 0 ? (result.Count / eta.TotalHours) : 1;

			result.Histogram = CalculateHistogram(histogramConfig, WeightUnits.Grams, HistogramSlotCount);
			result.WeighingStarted = start;

			return result;
		}

		static bool CheckFlag(FilterFlag filter, SampleDesignation sample)
		{
			// An index of -1 adds nothing; otherwise it moves the flag into the numbered fleshing
			// score or category range.
			int index = sample.Index != -1 ? sample.Index : 0;
			var flag = (FilterFlag)((int)sample.Flag + index);

			// Group filters match a whole range; any other filter needs an exact match.
			switch (filter)
			{
				case FilterFlag.GroupAll:
					return true;
				case FilterFlag.GroupFleshingScore:
					if (flag >= FilterFlag.FleshingScore1 && flag <= FilterFlag.FleshingScoreLast)
						return true;
					break;
				case FilterFlag.GroupCategorization:
					if (flag >= FilterFlag.Category1 && flag <= FilterFlag.CategoryLast)
						return true;
					break;
				case FilterFlag.GroupLimit:
					if (flag >= FilterFlag.Light && flag <= FilterFlag.Heavy)
						return true;
					break;
				case FilterFlag.GroupSex:
					if (flag == FilterFlag.Male || flag == FilterFlag.Female)
						return true;
					break;
				default:
					return filter == flag;
			}

			return filter == flag;
		}
#endif

		private static void FillInHistogram(ICollection<double> values, double average, double step, int slotsCount)
		{
			double value = CalculateHistogramFirstColumn(average, step, slotsCount);
			values.Add(value);
			for (int i = 1; i < slotsCount; i++)
			{
				value += step;
				values.Add(value);
			}
		}

		private static double CalculateHistogramFirstColumn(double average, double step, int slotsCount)
		{
			double value;
			// Centres the middle slot or slots on average. For 4 slots the first is average - 1.5
			// steps, for 5 it is average - 2 steps.
			if ((slotsCount % 2) == 0)
				value = average - ((slotsCount / 2.0f) - 0.5f) * step;
			else
				value = average - ((slotsCount - 1.000f) / 2.0f) * step;
			// Clamped to zero, so when the average is low the whole row moves up and is no longer
			// centred.
			if (value < 0) value = 0;
			return value;
		}

		private int NormalizedStepInGrams(double step)
		{
			var values = normalizedStepsG.Where(t => step <= t);
			if (values.Any())
				return values.First();
			// Above 1000 g the step is only truncated to whole grams.
			return (int)step;
		}

		private double NormalizeStep(double step, WeightUnits units)
		{
			// Non-gram units are scaled by 1000 into the gram table and scaled back afterwards.
			double s = units != WeightUnits.Grams ? 1000.0 * step : step;

			s = NormalizedStepInGrams(s);

			step = units != WeightUnits.Grams ? s / 1000.0 : s;
			return step;
		}
	}
}
