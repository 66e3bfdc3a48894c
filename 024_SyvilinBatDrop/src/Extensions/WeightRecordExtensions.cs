/*
 * Builds a 39-slot weight histogram from samples. The step is derived from the average weight, and
 * the centre is that average rounded to a whole step. The first and last slots collect everything
 * outside the middle range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api.Common.Models;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Histogram = Syvilin.Bat.Drop.Repository.Models.Bat2.Histogram;

namespace Syvilin.Bat.Drop.Extensions;

public static class WeightRecordExtensions
{
	private const int SlotsCount = 39;
	private const int HistogramRange = 30;

	//  from lowest to highest to get the smallest step to achieve histogram range
	private static readonly int[] normalizedStepsG = new[]
	{
		1, 2, 5, 10, 15, 20, 25, 30, 40, 50, 60, 70, 80, 90, 100, 150, 200, 250, 300, 400, 500,
		600, 700, 800, 900, 1000
	};

	public static Histogram CalculateHistogram(this IEnumerable<Sample> samples)
	{
		// Null or empty input gives null rather than an empty histogram.
		return samples != null && samples.Any() ? Calculate(samples) : null;
	}

	private static Histogram Calculate(IEnumerable<Sample> existedSamples)
	{
		var histogram = new Histogram();
		var weightedAverage = existedSamples.Sum(s => s.Weight) / (double)existedSamples.Count();

		// The raw step is average × 120 / 3900, raised to the next normalized value. For an
		// average of 2000 g that is 61.5, which becomes 70.
		var step = NormalizedStepInGrams(weightedAverage * 4 * HistogramRange / 3900);
		histogram.Step = step;

		// These steps round to the nearest multiple of step: 2000 + 35 = 2035, then 2035 / 70
		// truncates to 29, and 29 × 70 gives a centre of 2030.
		weightedAverage += step / 2f;
		weightedAverage = (int)(weightedAverage / step);
		weightedAverage *= step;

		histogram.Center = weightedAverage;

		FillInHistogram(out var histogramSamples, weightedAverage, step, SlotsCount);

		// With 39 slots and a step of 70, the columns run from 2030 − 19 × 70 = 700 up to 3360, so
		// the inner bands start at 770 and end at 3290.
		var endBand = histogramSamples.ElementAt(SlotsCount - 2);
		var startBand = histogramSamples.ElementAt(1);

		var hist = new int[SlotsCount];

		foreach (var sample in existedSamples)
		{
			// In that example, weights below 770 − 35 = 735 go to the first slot, and weights
			// above 3290 + 35 = 3325 go to the last.
			if (sample.Weight < startBand - (step / 2f))
			{
				hist[0]++;
				continue;
			}

			if (sample.Weight > (endBand + (step / 2f)))
			{
				hist[SlotsCount - 1]++;
				continue;
			}

			// Any other weight goes to the first inner slot whose upper edge, the column value
			// plus half a step, lies above the weight.
			for (var j = 1; j < SlotsCount - 1; j++)
			{
				if (sample.Weight < histogramSamples.ElementAt(j) + (step / 2f))
				{
					hist[j]++;
					break;
				}
			}
		}

		foreach (var slot in hist)
		{
			histogram.Slots.Add((ushort)slot);
		}

		return histogram;
	}

	private static void FillInHistogram(out ICollection<double> values, double average, double step, int slotsCount)
	{
		values = new List<double>();

		var firstColumn = CalculateHistogramFirstColumn(average, step, slotsCount);

		values.Add(firstColumn);

		for (var i = 1; i < slotsCount; i++)
		{
			firstColumn += step;
			values.Add(firstColumn);
		}
	}

	private static double CalculateHistogramFirstColumn(double average, double step, int slotsCount)
	{
		var weight = slotsCount % 2 == 0
			? average - (((slotsCount / 2f) - 0.5f) * step)
			: average - ((slotsCount - 1f) / 2f * step);

		// A negative first column is clamped to 0, which shifts the whole series upward and
		// off-centre for small averages.
		return weight < 0 ? 0 : weight;
	}

	private static double NormalizedStepInGrams(double step)
	{
		var potentialSteps = normalizedStepsG.Where(t => step <= t);
		// Above 1000 g no normalized step fits, so the raw value is used as it stands.
		return potentialSteps.Any()
			? potentialSteps.First()
			: step;
	}
}
