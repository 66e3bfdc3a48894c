using ClosedXML.Excel;
using NLog;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Common.Units.Conversion;
using Syvilin.Bat.Drop.Export.Models;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.ViewModels.Home;

namespace Syvilin.Bat.Drop.Export;

/// <summary>
/// Writes the statistics of a scale to an Excel workbook (.xlsx), weights in the display unit.
/// Manager: one sheet of daily statistics. DataScientist: the statistics with the standard
/// deviation, and sheets of the histograms and of the weight samples.
/// </summary>
public class ExportExcel : IExporter
{
    private readonly Logger logger = LogManager.GetCurrentClassLogger();
    private readonly ExportDetail detail;
    private readonly WeightUnits unit;
    private readonly string unitSuffix;

    public ExportExcel(ExportDetail detail, Bat2.Module.Model.Enums.Unit unit)
    {
        this.detail = detail;
        this.unit = unit.MapTo();
        // The suffix is added to every weight header on every sheet.
        unitSuffix = this.unit == WeightUnits.Ounce ? " [oz]" : " [g]";
    }

    public bool Export(string fileName, Bat2DeviceViewModel device)
    {
        if (device is null)
            throw new ArgumentNullException(nameof(device));

        try
        {
            // Sorted by time, then sex, so each day's rows sit together in enum order: Mixed,
            // Female, Male.
            var data = device.Statistics.Map().OrderBy(o => o.TimeStamp).ThenBy(o => o.Sex).ToList();
            using var workbook = new XLWorkbook();
            WriteStatistics(workbook.Worksheets.Add(Resources.Statistics), data);
            if (detail == ExportDetail.DataScientist)
            {
                WriteHistograms(workbook.Worksheets.Add(Resources.Histograms), data);
                WriteSamples(workbook.Worksheets.Add(Resources.Samples), data);
            }

            // The file is written only after every sheet has been filled, so a failure leaves no
            // partial workbook from this call.
            workbook.SaveAs(fileName);
            return true;
        }
        catch (Exception e)
        {
            logger.Warn(e, "Export statistic to Excel failed!");
            // Logged and rethrown, so Export never returns false; a failure reaches the caller as
            // an exception.
            throw;
        }
    }

    private void WriteStatistics(IXLWorksheet sheet, IList<SexStat> data)
    {
        // Header and row add the sigma column under the same condition; if only one did, the later
        // columns would shift.
        var withSigma = detail == ExportDetail.DataScientist;
        var headers = new List<string>
        {
            Resources.Date, Resources.Day, Resources.Sex, Resources.Count, Resources.Average + unitSuffix,
            Resources.Gain + unitSuffix, Resources.Target + unitSuffix
        };
        if (withSigma)
            headers.Add(Resources.StandardDeviationShort + unitSuffix);
        headers.Add(Resources.Cv + " [%]");
        headers.Add(Resources.Uniformity + " [%]");
        WriteHeader(sheet, headers);

        // Row 1 holds the headers.
        var row = 2;
        foreach (var stat in data)
        {
            var column = 1;
            sheet.Cell(row, column++).Value = stat.TimeStamp.DateTime;
            sheet.Cell(row, column++).Value = stat.DayNumber;
            sheet.Cell(row, column++).Value = stat.Sex.ToString();
            sheet.Cell(row, column++).Value = stat.Count;
            sheet.Cell(row, column++).Value = Weight(stat.Average);
            sheet.Cell(row, column++).Value = Weight(stat.Gain);
            sheet.Cell(row, column++).Value = Weight(stat.Target);
            if (withSigma)
                sheet.Cell(row, column++).Value = Weight(stat.Sigma);
            sheet.Cell(row, column++).Value = Math.Round(stat.Cv, 1);
            // The last column, so column is not advanced.
            sheet.Cell(row, column).Value = stat.Uniformity;
            row++;
        }

        // An Excel format code, where mm after yyyy means months.
        sheet.Column(1).Style.DateFormat.Format = "yyyy-mm-dd";
        sheet.Columns().AdjustToContents();
    }

    private void WriteHistograms(IXLWorksheet sheet, IEnumerable<SexStat> data)
    {
        WriteHeader(sheet, new[] { Resources.Day, Resources.Sex, Resources.Center + unitSuffix, Resources.Step + unitSuffix, Resources.Slots });

        var row = 2;
        // Days without a histogram get no row.
        foreach (var stat in data.Where(w => w.Histogram is not null))
        {
            sheet.Cell(row, 1).Value = stat.DayNumber;
            sheet.Cell(row, 2).Value = stat.Sex.ToString();
            sheet.Cell(row, 3).Value = Weight(stat.Histogram.Center);
            sheet.Cell(row, 4).Value = Weight(stat.Histogram.Step);
            // Slots fill one column each from column 5 on, while the header names only the first.
            var column = 5;
            foreach (var slot in stat.Histogram.Slots)
            {
                sheet.Cell(row, column++).Value = slot;
            }

            row++;
        }
    }

    private void WriteSamples(IXLWorksheet sheet, IEnumerable<SexStat> data)
    {
        WriteHeader(sheet, new[] { Resources.Day, Resources.Sex, Resources.DateAndTime, Resources.Weight + unitSuffix });

        var row = 2;
        // Skips null or empty sample lists.
        foreach (var stat in data.Where(w => w.Samples is { Count: > 0 }))
        {
            foreach (var sample in stat.Samples)
            {
                sheet.Cell(row, 1).Value = stat.DayNumber;
                sheet.Cell(row, 2).Value = stat.Sex.ToString();
                sheet.Cell(row, 3).Value = sample.DateTime;
                sheet.Cell(row, 4).Value = Weight(sample.Weight);
                row++;
            }
        }

        // In Excel, mm after hh means minutes, and hh without AM/PM shows 24-hour time.
        sheet.Column(3).Style.DateFormat.Format = "yyyy-mm-dd hh:mm:ss";
        sheet.Columns().AdjustToContents();
    }

    private static void WriteHeader(IXLWorksheet sheet, IEnumerable<string> headers)
    {
        var column = 1;
        foreach (var header in headers)
        {
            sheet.Cell(1, column++).Value = header;
        }

        sheet.Row(1).Style.Font.Bold = true;
    }

    /// <summary>
    /// Statistics hold grams; the display unit may be ounces.
    /// </summary>
    private double Weight(double grams) => Math.Round(ConvertWeight.Convert(grams, WeightUnits.Gram, unit), 3);
}
