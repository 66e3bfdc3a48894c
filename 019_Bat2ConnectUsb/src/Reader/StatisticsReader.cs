/*
 * Reads a Records CSV into daily statistics. Each line with nine comma-separated fields that all
 * parse becomes one entry. Any other line is dropped, including a header. A missing file gives an
 * empty list, and cancellation returns what was read so far.
 */
using Api.Common.Models;

using Bat2Connect.Usb.Models;

using Sensors.Api.Models;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Globalization;

namespace Bat2Connect.Usb.Reader
{
	public static class StatisticsReader
	{
		private const char Delimiter = ',';
		private const int ColumnsCount = 9;
		private const string defaultFlag = "undefined";

		private static readonly CultureInfo defaultCulture = new CultureInfo("en-US");

		public static IEnumerable<Sensors.Api.Models.Statistics> Read(string fullPath, CancellationToken ct)
		{
			var result = new List<Sensors.Api.Models.Statistics>();
			if (!File.Exists(fullPath))
				return result;

			foreach (var line in File.ReadLines(fullPath))
			{
				if (ct.IsCancellationRequested)
					return result;

				var parts = line.Split(Delimiter);
				DateTime date;
				double average, uniformity, gain, cvDouble, sigmaDouble, targetDouble;
				int number, count;
				// Column order is date, average, uniformity, gain, cv, sigma, count, day number
				// and target. Dates and decimals use en-US rules, so a point is the decimal
				// separator.
				if (parts.Length >= ColumnsCount
					&& DateTime.TryParse(parts[0], defaultCulture, System.Globalization.DateTimeStyles.None, out date)
					&& Double.TryParse(parts[1], System.Globalization.NumberStyles.Any, defaultCulture, out average)
					&& Double.TryParse(parts[2], System.Globalization.NumberStyles.Any, defaultCulture, out uniformity)
					&& Double.TryParse(parts[3], System.Globalization.NumberStyles.Any, defaultCulture, out gain)
					&& Double.TryParse(parts[4], System.Globalization.NumberStyles.Any, defaultCulture, out cvDouble)
					&& Double.TryParse(parts[5], System.Globalization.NumberStyles.Any, defaultCulture, out sigmaDouble)
					&& int.TryParse(parts[6], out count)
					&& int.TryParse(parts[7], out number)
					&& Double.TryParse(parts[8], System.Globalization.NumberStyles.Any, defaultCulture, out targetDouble))
				{
					//No sex information in the file, then default as undefined.
					var stat = new Sensors.Api.Models.Statistics()
					{
						DayNumber = (ushort)number,
						DateOfTheDay = date,
						Count = count,
						Average = (int)average,
						Gain = (int)gain,
						Target = (int)targetDouble,
						Sigma = (int)sigmaDouble,
						Cv = (float)cvDouble,
						Uniformity = (byte)Math.Round(uniformity, 0),
						Sex = defaultFlag,
					};
					result.Add(stat);
				}
			}

			return result;
		}
	}
}
