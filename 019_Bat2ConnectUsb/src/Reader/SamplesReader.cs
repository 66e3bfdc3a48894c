/*
 * Reads an Events CSV into samples. A missing file gives an empty list, and cancellation returns
 * the samples read so far.
 */
using Api.Common.Models;

using Bat2Connect.Usb.Models;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Bat2Connect.Usb.Reader
{
	public static class SamplesReader
	{
		private const char Delimiter = ',';
		private const int ColumnsCount = 5;
		private const string defaultFlag = "undefined";

		public static IEnumerable<Api.Common.Models.Sample> Read(string fullPath, CancellationToken ct)
		{
			var result = new List<Api.Common.Models.Sample>();
			if (!File.Exists(fullPath))
				return result;

			foreach (var line in File.ReadLines(fullPath))
			{
				if (ct.IsCancellationRequested)
					return result;

				var parts = line.Split(Delimiter);
				DateTime date;
				int value;
				// Only the first two of at least five comma fields are used: an en-US date and an
				// integer weight. Any line that fails this, such as a header, is skipped silently.
				if (parts.Length >= ColumnsCount
					&& DateTime.TryParse(parts[0], new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out date)
					&& int.TryParse(parts[1], out value))
				{
					result.Add(new Api.Common.Models.Sample
					{
						Weight = value,
						DateTime = date,
						Flag = defaultFlag,
					});
				}
			}

			return result;
		}
	}
}
