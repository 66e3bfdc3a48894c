using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Diag
{
    /// <summary>
    /// Reads samples for the scale from a CSV file. Each line holds the file name, the date and
    /// time, the weight in kg and, optionally, the flag (a FilterFlag name or number), e.g.
    /// "HOUSE 1;2024-05-06 08:00:00;1.234;Light". Empty lines are skipped. The weight may use a
    /// decimal comma unless the comma is the delimiter. A line that cannot be read throws a
    /// FormatException naming the line, so nothing is written from a file with a bad line.
    /// </summary>
    public class CsvParser
    {
        /// <summary>
        /// Samples per file name, in the order the names first appear in the CSV file.
        /// </summary>
        public Dictionary<string, SampleList> Files { get; } = new Dictionary<string, SampleList>();

        public CsvParser(string fileName, CsvDelimiter delimiter)
        {
            var separator = GetSeparator(delimiter);
            var lineNumber = 0;
            foreach (var line in System.IO.File.ReadAllLines(fileName))
            {
                lineNumber++;
                if (string.IsNullOrWhiteSpace(line)) continue;

                var fields = line.Split(separator);
                if (fields.Length < 3 || fields.Length > 4)
                    throw new FormatException($"Line {lineNumber}: expected file name, date and time, weight and an optional flag.");

                var name = fields[0].Trim();
                if (name.Length == 0)
                    throw new FormatException($"Line {lineNumber}: the file name is empty.");

                DateTime dateTime;
                if (!DateTime.TryParse(fields[1].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                    throw new FormatException($"Line {lineNumber}: '{fields[1]}' is not a date and time.");

                float weight;
                if (!float.TryParse(fields[2].Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out weight) || weight <= 0)
                    throw new FormatException($"Line {lineNumber}: '{fields[2]}' is not a weight.");

                var flag = FilterFlag.None;
                if (fields.Length == 4 && fields[3].Trim().Length > 0 && !Enum.TryParse(fields[3].Trim(), true, out flag))
                    throw new FormatException($"Line {lineNumber}: '{fields[3]}' is not a flag.");

                SampleList sampleList;
                if (!Files.TryGetValue(name, out sampleList))
                {
                    sampleList = new SampleList();
                    Files.Add(name, sampleList);
                }
                sampleList.Add(new Sample { DateTime = dateTime, Weight = weight, FlagItem = new FlagItem(flag) });
            }

            // An empty file would leave the scale without any file, as WriteToScale deletes them first.
            if (Files.Count == 0)
                throw new FormatException("The file holds no samples.");
        }

        private static char GetSeparator(CsvDelimiter delimiter)
        {
            switch (delimiter)
            {
                case CsvDelimiter.COMMA:
                    return ',';
                case CsvDelimiter.SEMICOLON:
                    return ';';
                case CsvDelimiter.TAB:
                    return '\t';
                default:
                    throw new ArgumentOutOfRangeException(nameof(delimiter));
            }
        }
    }
}
