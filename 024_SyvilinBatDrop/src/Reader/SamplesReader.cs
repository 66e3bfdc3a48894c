/*
 * Turns a comma-separated file into weight records, one for each line whose first field parses as
 * an en-US date and whose second parses as a whole number; any other line is skipped. A missing
 * file gives an empty list. Cancellation returns the records gathered so far rather than throwing.
 */
using Syvilin.Bat.Drop.Repository.Models.Bat2;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Syvilin.Bat.Drop.Reader;

public static class SamplesReader
{
    private const string Delimiter = ",";
    private const int ColumnsCount = 5;
    
    public static IEnumerable<WeightRecord> Read(string fullPath, CancellationToken ct)
    {
        var samples = new List<WeightRecord>();

        if (!File.Exists(fullPath))
        {
            return samples;
        }

        foreach (var line in File.ReadLines(fullPath))
        {
            if (ct.IsCancellationRequested)
            {
                return samples;
            }

            var parts = line.Split(Delimiter);
            // A line needs at least five fields but only the first two are read, and the weight
            // uses the current culture.
            if (parts.Length >= ColumnsCount &&
                DateTime.TryParse(parts[0],
                    new CultureInfo("en-US"),
                    out var timeStamp) && 
                int.TryParse(parts[1], out var weight))
            {
                samples.Add(new WeightRecord
                {
                    Weight = weight,
                    DateTime = timeStamp
                }) ;
            }
        }
        return samples;
    }
}
