/*
 * Builds one daily statistic for each fully parsed row of a comma-separated file. It attaches to
 * each statistic the given weight records that fall on the same calendar date as the row's time
 * stamp. Those records feed both the statistic's histogram and its samples list. As in
 * SamplesReader, a missing file yields an empty list, and cancellation returns what was built so
 * far.
 */
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Repository.Models.Bat2;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Syvilin.Bat.Drop.Reader;

public static class StatisticsReader
{
    private const string Delimiter = ",";
    private const int ColumnsCount = 9;
    
    public static IEnumerable<DailyStatistic> Read(string fullPath, IEnumerable<WeightRecord>? samples, CancellationToken ct)
    {
        var statistics = new List<DailyStatistic>();

        if (!File.Exists(fullPath))
        {
            return statistics;
        }

        foreach (var line in File.ReadLines(fullPath))
        {
            if (ct.IsCancellationRequested)
            {
                return statistics;
            }

            var parts = line.Split(Delimiter);
            // All nine columns must parse or the whole row is dropped; the decimal columns use the
            // invariant culture, the whole-number columns the current culture, while the time stamp always uses en-US.
            if (parts.Length >= ColumnsCount &&
                DateTime.TryParse(parts[0],
                    new CultureInfo("en-US"),
                    out var timeStamp) && 
                double.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var meanWeight) &&
                double.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var uniformity) &&
                double.TryParse(parts[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var gain) &&
                double.TryParse(parts[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var cv) &&
                double.TryParse(parts[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var sigma) &&
                int.TryParse(parts[6], out var bodyCount)&&
                int.TryParse(parts[7], out var day) &&
                double.TryParse(parts[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var target)
               )
            {
                // The LINQ filter is deferred, so it scans the whole sample list once for the
                // histogram and again for the loop below. When samples is null this stays null and
                // is passed to CalculateHistogram as is.
                var currentDayWeightRecords = samples?.Where(s => s.DateTime.Date == timeStamp.Date);
                // Columns map as 0 time stamp, 1 mean weight, 2 uniformity, 3 gain, 4 cv, 5 sigma,
                // 6 count, 7 day number, 8 target. Uniformity is rounded half to even before the
                // byte cast, so 87.5 becomes 88 and 86.5 becomes 86.
                var dailyStatistic = new DailyStatistic
                {
                    DayNumber = (ushort)day,
                    TimeStamp = timeStamp,
                    FemaleStatistic = new Stat
                    {
                        Count = bodyCount,
                        Average = meanWeight,
                        Gain = gain,
                        Target = target,
                        Sigma = sigma,
                        Cv = (float)cv,
                        Uniformity = (byte)Math.Round(uniformity, 0),
                        Histogram = currentDayWeightRecords.CalculateHistogram()
                    }
                };

                // With null samples nothing is added, although the histogram was still computed
                // above.
                if (currentDayWeightRecords != null)
                {
                    foreach (var weightRecord in currentDayWeightRecords)
                    {
                        dailyStatistic.FemaleStatistic.Samples.Add(weightRecord);
                    }
                }

                statistics.Add(dailyStatistic);
            }
        }
        return statistics;
    }
}
