/*
 * One version 1.0.0 day of statistics: day number, timestamp, and separate female and male
 * figures.
 */
using System;

namespace Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0 {
    public class DailyStatistic100 {
        public ushort DayNumber { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
        public Stat100 FemaleStatistic { get; set; }
        public Stat100 MaleStatistic { get; set; }
    }
}
