/*
 * Writes a device's daily statistics as semicolon-delimited CSV files into a new temporary folder,
 * then zips that folder into the requested output file. The statistics are mapped to per-sex daily
 * records and sorted by time stamp. That one sequence feeds three files: the summary file, a
 * histogram file limited to records that carry a histogram, and a samples file built by flattening
 * each record's weighings. The temporary folder is removed whether the export succeeds or fails,
 * and any failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NLog;
using Syvilin.Bat.Drop.Export.Models;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.ViewModels.Home;

namespace Syvilin.Bat.Drop.Export;

public class DataExport : IExporter
{
    private const string StatisticFile = "statistics.csv";
	private const string HistogramFile = "histograms.csv";
	private const string SamplesFile = "samples.csv";
    private readonly Logger logger = LogManager.GetCurrentClassLogger();

    public bool Export(string fileName, Bat2DeviceViewModel device)
    {
        if (device is null) 
            throw new ArgumentNullException(nameof(device));

        // A GUID in the folder name stops leftover or concurrent exports from sharing a directory.
        var dataFolder = Path.Combine(Path.GetTempPath(), $"DataExport_{Guid.NewGuid()}");
        try
        {
            var data = device.Statistics.Map().OrderBy(o => o.TimeStamp);
            // A stale output file must go first, because ZipFile.CreateFromDirectory throws when
            // the destination already exists.
            InitFolders(dataFolder, fileName);
            var exporter = new ExportCsv();
            exporter.Save(CreateFullPath(dataFolder, StatisticFile), data, typeof(ExportCsv.DailyStatisticMap));
            exporter.Save(CreateFullPath(dataFolder, HistogramFile), data.Where(w => w.Histogram is not null), typeof(ExportCsv.DailyHistogramMap));
            var samples = SerializeSamples(data);

            // When no record holds any sample, the samples file is left out of the archive.
            if (samples is not null && samples.Any())
            {
                exporter.Save(CreateFullPath(dataFolder, SamplesFile), samples, typeof(ExportCsv.DailySampleMap));
            }

            ZipFile.CreateFromDirectory(dataFolder, fileName);
            return true;
        }
        catch (Exception e)
        {
            logger.Warn(e, "Export statistic to CSV failed!");
            // The method therefore either returns true or throws; it never returns false.
            throw;
        }
        finally
        {
            // This runs after success and failure alike, so the temporary CSV files do not outlive
            // the call.
            if (Directory.Exists(dataFolder))
            {
                Directory.Delete(dataFolder, true);
            }
        }
    }

    private static string CreateFullPath(string path, string fileName) =>
        Path.Combine(path, fileName);

    private static void InitFolders(string dataFolder, string outputFileName)
    {
        if (Directory.Exists(dataFolder))
        {
            Directory.Delete(dataFolder, true);
        }

        Directory.CreateDirectory(dataFolder);

        if (File.Exists(outputFileName))
        {
            File.Delete(outputFileName);
        }
    }

	private static IEnumerable<ExportCsv.DailySample> SerializeSamples(IEnumerable<SexStat> sexData)
	{
		var result = new List<ExportCsv.DailySample>();
		// Each sample becomes its own row, tagged with its record's day and sex. Records whose
		// Samples is null or empty add nothing, so the result can be empty but is not null.
		foreach (var item in sexData)
		{
			if (item.Samples is { Count: > 0 } )
			{
				foreach (var sample in item.Samples)
				{
					result.Add(new ExportCsv.DailySample
					{
						Day = item.DayNumber,
						Sex = item.Sex,
						DateTime = sample.DateTime,
						Weight = sample.Weight
					});
				}
			}
		}

		return result;
	}
}
