using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Forms.UserControls;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Export
{
    /// <summary>
    /// Writes weighings or the statistics table to a CSV file the user picks, with the delimiter,
    /// decimal separator and encoding of the program's CSV settings (Setup.CsvConfig). Weighings
    /// can also go to a BAT1 file (FileExtension.EXPORT_BAT1): a database of the program's own
    /// format holding just those weighings, which the weighings page imports again.
    /// </summary>
    public class Export
    {
        private readonly IWin32Window owner;
        private readonly CsvConfig config;
        private readonly NumberFormatInfo numberFormat;

        public Export(UserControlStatisticsTable owner)
        {
            this.owner = owner;
            // Without a loaded setup, a tab delimiter and a dot as decimal separator are used.
            config = Program.Setup?.CsvConfig ?? new CsvConfig { Delimiter = CsvDelimiter.TAB, DecimalSeparator = CsvDecimalSeparator.DOT };
            // Cloned so the changes below apply to this export only, not to the culture.
            numberFormat = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
            // No group separator, so 1234.5 is written as 1234.5, not 1,234.5, which a comma
            // delimiter would split into two cells.
            numberFormat.NumberGroupSeparator = string.Empty;
            // Any other DecimalSeparator keeps the culture's own separator.
            if (config.DecimalSeparator == CsvDecimalSeparator.DOT)
            {
                numberFormat.NumberDecimalSeparator = ".";
            }
            else if (config.DecimalSeparator == CsvDecimalSeparator.COMMA)
            {
                numberFormat.NumberDecimalSeparator = ",";
            }
        }

        private string Delimiter
        {
            get
            {
                switch (config.Delimiter)
                {
                    case CsvDelimiter.SEMICOLON:
                        return ";";
                    case CsvDelimiter.TAB:
                        return "\t";
                    default:
                        // COMMA and any value not named above give a comma.
                        return ",";
                }
            }
        }

        private Encoding Encoding
        {
            get
            {
                switch (config.Encoding)
                {
                    case CsvEncoding.UTF16:
                        return Encoding.Unicode;
                    case CsvEncoding.UTF8:
                        // true writes the UTF-8 byte order mark at the start of the file, so
                        // readers can tell the encoding.
                        return new UTF8Encoding(true);
                    default:
                        // Encoding.Default is the system ANSI code page on .NET Framework and
                        // UTF-8 on .NET Core.
                        return Encoding.Default;
                }
            }
        }

        /// <summary>
        /// The results of the weighing for the flag and, when withSamples is true, its samples.
        /// </summary>
        public void ExportWeighing(Weighing weighing, FlagItem flag, bool withSamples)
        {
            ExportWeighingList(new List<Weighing> { weighing }, flag, withSamples);
        }

        public void ExportWeighingList(List<Weighing> weighings, FlagItem flag, bool withSamples)
        {
            // A single weighing names the file after its file; several default to the TOTAL text.
            Write(weighings.Count == 1 ? weighings[0].WeighingData.File.Name : Resources.TOTAL, weighings, lines =>
            {
                lines.Add(Line(Resources.FILE, Resources.Scale, Resources.FROM, Resources.COUNT, Resources.AVERAGE,
                    Resources.ST_DEVIATION, Resources.CV, Resources.UNIFORMITY, Resources.Note));
                foreach (Weighing weighing in weighings)
                {
                    StatisticResult result = weighing.WeighingResults.GetResult(flag);
                    // A weighing without a result for the flag gets empty cells, not zeros.
                    lines.Add(Line(weighing.WeighingData.File.Name, weighing.WeighingData.ScaleConfig.ScaleName,
                        weighing.GetMinDateTime(flag).ToString("g"), result?.Count.ToString() ?? string.Empty,
                        Number(result?.Average), Number(result?.Sigma), Number(result?.Cv), Number(result?.Uniformity),
                        weighing.WeighingData.Note));
                }

                if (!withSamples)
                {
                    return;
                }

                // An empty line separates the results table from the samples table.
                lines.Add(string.Empty);
                lines.Add(Line(Resources.FILE, Resources.DateTime, Resources.WEIGHT, Resources.Flag));
                // Weighings without samples are left out of the samples table.
                foreach (Weighing weighing in weighings.Where(w => w.WeighingData.SampleList != null))
                {
                    SampleList samples = weighing.WeighingData.SampleList;
                    // Reading starts with First for the same flag, then Read gives one sample per
                    // pass until it returns false.
                    samples.First(flag);
                    while (samples.Read(flag))
                    {
                        lines.Add(Line(weighing.WeighingData.File.Name, samples.Sample.DateTime.ToString("G"),
                            Number(samples.Sample.Weight), samples.Sample.FlagItem?.ToLocalizableString() ?? string.Empty));
                    }
                }
            });
        }

        /// <summary>
        /// One line per weighing and, for two or more, a total line, with the flock columns when
        /// isFlock is true.
        /// </summary>
        public void ExportStatisticsTable(WeighingList weighingList, FlagItem flag, bool isFlock)
        {
            Write(Resources.Statistics, null, lines =>
            {
                var header = new List<string> { Resources.DateTime, isFlock ? Resources.FLOCK : Resources.FILE };
                if (isFlock)
                {
                    header.AddRange(new[] { Resources.DAY, Resources.TARGET, Resources.DIFFERENCE, Resources.ABOVE, Resources.BELOW, Resources.GAIN });
                }

                header.AddRange(new[] { Resources.COUNT, Resources.AVERAGE, Resources.ST_DEVIATION, Resources.CV, Resources.UNIFORMITY, Resources.SPEED });
                lines.Add(Line(header.ToArray()));

                foreach (Weighing weighing in weighingList.List)
                {
                    var cells = new List<string> { weighing.GetMinDateTime(flag).ToString("g"), weighing.WeighingData.File.Name };
                    if (isFlock)
                    {
                        cells.AddRange(new[]
                        {
                            weighing.FlockData.Day.ToString(), Number(weighing.FlockData.Target), Number(weighing.FlockData.Difference),
                            weighing.FlockData.CountAbove.ToString(), weighing.FlockData.CountBelow.ToString(), Number(weighing.FlockData.Gain)
                        });
                    }

                    cells.AddRange(ResultCells(weighing.WeighingResults.GetResult(flag)));
                    lines.Add(Line(cells.ToArray()));
                }

                // The total line needs at least two weighings; with one it would only repeat that
                // weighing's line.
                if (weighingList.List.Count > 1 && weighingList.TotalstatisticResults != null)
                {
                    // TOTAL goes in the date column and the name column stays empty, so the cells
                    // line up with the header.
                    var cells = new List<string> { Resources.TOTAL, string.Empty };
                    if (isFlock)
                    {
                        // Six empty cells stand for Day, Target, Difference, Above, Below and
                        // Gain.
                        cells.AddRange(Enumerable.Repeat(string.Empty, 6));
                    }

                    cells.AddRange(ResultCells(weighingList.TotalstatisticResults.GetResult(flag)));
                    lines.Add(Line(cells.ToArray()));
                }
            });
        }

        private IEnumerable<string> ResultCells(StatisticResult result)
        {
            return new[]
            {
                result?.Count.ToString() ?? string.Empty, Number(result?.Average), Number(result?.Sigma), Number(result?.Cv),
                Number(result?.Uniformity), Number((float?) result?.WeighingSpeed)
            };
        }

        private string Number(float? value)
        {
            // At most three decimals with trailing zeros dropped: 12.5 gives 12.5, 1.23456 gives
            // 1.235; null gives an empty cell.
            return value?.ToString("0.###", numberFormat) ?? string.Empty;
        }

        /// <summary>
        /// Cells holding the delimiter, a quote or a line break are quoted.
        /// </summary>
        private string Line(params string[] cells)
        {
            string delimiter = Delimiter;
            return string.Join(delimiter, cells.Select(cell =>
            {
                // A null cell is written empty.
                cell = cell ?? string.Empty;
                // A quote inside a quoted cell is doubled, e.g. a"b becomes "a""b".
                return cell.Contains(delimiter) || cell.Contains("\"") || cell.Contains("\n")
                    ? "\"" + cell.Replace("\"", "\"\"") + "\""
                    : cell;
            }));
        }

        /// <summary>
        /// Weighings given here may also be saved as a BAT1 file; the table is CSV only.
        /// </summary>
        private void Write(string defaultName, List<Weighing> weighings, Action<List<string>> fill)
        {
            // The filter is made of text|pattern pairs, one pair per file type offered.
            string filter = Resources.CsvFiles + " (*." + FileExtension.EXPORT_CSV + ")|*." + FileExtension.EXPORT_CSV;
            if (weighings != null)
            {
                // The BAT1 choice is offered only when weighings are given; the statistics table
                // passes none.
                filter += "|" + Program.ApplicationName + " (*." + FileExtension.EXPORT_BAT1 + ")|*." + FileExtension.EXPORT_BAT1;
            }

            using (var dialog = new SaveFileDialog
            {
                DefaultExt = FileExtension.EXPORT_CSV,
                FileName = defaultName,
                Filter = filter
            })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }

                // The kind is told by the extension of the chosen name; any other name is written
                // as CSV.
                if (weighings != null && FileExtension.GetFileType(dialog.FileName) == Filetype.ExportBat1)
                {
                    WriteBat1(dialog.FileName, weighings);
                    return;
                }

                var lines = new List<string>();
                // Lines are built only after the dialog is confirmed, so a cancelled dialog does
                // no work.
                fill(lines);
                // WriteAllLines replaces an existing file of the same name.
                File.WriteAllLines(dialog.FileName, lines, Encoding);
            }
        }

        private static void WriteBat1(string fileName, List<Weighing> weighings)
        {
            var database = new Database.Database(fileName);
            // The database and its tables are created before any weighing is saved into them.
            database.CreateDatabase();
            database.CreateTables();
            foreach (Weighing weighing in weighings)
            {
                database.SaveWeighing(weighing);
            }
        }
    }
}
