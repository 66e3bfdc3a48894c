/*
 * One day's timestamped female and male Stat results, which migration builds from each old daily
 * record.
 */
using System;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2
{
	public class DailyStatistic
	{
		public ushort DayNumber { get; set; }
		public DateTimeOffset TimeStamp { get; set; }
		public Stat FemaleStatistic { get; set; }
		public Stat MaleStatistic { get; set; }
	}
}
