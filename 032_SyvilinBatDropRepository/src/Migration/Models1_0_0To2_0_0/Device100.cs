/*
 * Holds one version 1.0.0 device download: its time, configuration, weighing status and a list of
 * daily statistics that the constructor creates empty.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0 {
    public class Device100 {
        public Device100() {
            Statistics = new List<DailyStatistic100>();
        }

        public DateTimeOffset DownloadTimeStamp { get; set; }
        public Configuration100 Configuration { get; set; }
        public WeighingStatus WeighingStatus { get; set; }
        public ICollection<DailyStatistic100> Statistics { get; }
    }
}
