/*
 * One downloaded device record: when it was downloaded, its configuration, its weighing status and
 * a daily statistics list that is get-only and starts empty.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2
{
	public class Device
	{
		public DateTimeOffset DownloadTimeStamp { get; set; }
		public Configuration Configuration { get; set; }
		public WeighingStatus WeighingStatus { get; set; }
		public ICollection<DailyStatistic> Statistics { get; } = new List<DailyStatistic>();
	}
}
