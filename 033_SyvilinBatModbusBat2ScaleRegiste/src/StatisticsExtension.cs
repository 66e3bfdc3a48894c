/*
 * Copies a Statistics sample into a new StatData and attaches the gain that the caller passes in.
 * The histogram is rebuilt as a new object with its own Steps dictionary, so the result does not
 * share that dictionary with the source. A null histogram or null Steps stays null.
 */
using System.Linq;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Statistics;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers
{
	public static class StatisticsExtension
	{
		public static StatData Map(this Syvilin.Bat.Common.Sample.Statistics.Statistics statitics, float gain) => new StatData
			{
				Count = statitics.Count,
				DateOfTheDay = statitics.DateOfTheDay,
				Sigma = statitics.Sigma,
				Cv = statitics.Cv,
				Uniformity = statitics.Uniformity,
				LastAverage = statitics.LastAverage,
				Target = statitics.Target,
				Histogram = statitics.Histogram?.Map(),
				DayNumber = statitics.DayNumber,
				Average = statitics.Average,
				Gain = gain
			};

		/// <summary>
		/// This is private and is used only by Map above. It copies the scalar fields and builds a
		/// fresh dictionary from the steps.
		/// </summary>
		private static Syvilin.Bat.Common.Sample.Statistics.Histogram Map(this Syvilin.Bat.Common.Sample.Statistics.Histogram histogram) => new Syvilin.Bat.Common.Sample.Statistics.Histogram
			{
				Center = histogram.Center,
				Steps = histogram.Steps?.ToDictionary(s => s.Key, v => v.Value),
				StepsCount = histogram.StepsCount,
				StepsSize = histogram.StepsSize
			};
	}
}
