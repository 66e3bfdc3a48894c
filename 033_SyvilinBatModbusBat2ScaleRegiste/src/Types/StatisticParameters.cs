/*
 * Holds the histogram and uniformity ranges as Percent. RegisterConstants supplies their limits
 * and defaults.
 */
using Syvilin.Bat.Common;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	public class StatisticParameters
	{
		public Percent HistogramRange { get; set; }
		public Percent UniformityRange { get; set; }
	}
}
