/*
 * Writes any record sequence to a CSV file whose columns are chosen by a CsvHelper class map
 * passed in by type. Three maps describe daily SexStat rows: one keeps the summary figures, one
 * keeps only day, sex and the nested histogram, and one writes single weighings wrapped in
 * DailySample. Column headers come from localized resources, with a gram or percent unit appended.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;
using Syvilin.Bat.Drop.Export.Models;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.Repository.Models.Bat2;

namespace Syvilin.Bat.Drop.Export;

public class ExportCsv
{
	private const string DefaultDelimiter = ";";
	private const string Unit             = " [g]";

	public string Delimiter { get; set; } = DefaultDelimiter;

	/// <summary>
	/// mapType must be a ClassMap whose record type matches the elements of data. The file at
	/// fileName is created or overwritten.
	/// </summary>
	public void Save(string fileName, IEnumerable<object> data, Type mapType)
	{
		if (data is null) 
			throw new ArgumentNullException(nameof(data));
			
		using var sw = new StreamWriter(fileName);
		// Invariant culture keeps decimal points fixed regardless of the user's locale; the
		// delimiter is a semicolon by default.
		// The delimiter goes in with the configuration: the writer reads it once, when it is built.
		using var csv = new CsvWriter(sw, new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = Delimiter });
		csv.Context.RegisterClassMap(mapType);
		csv.WriteRecords(data);
	}
	
	internal class DailyStatisticMap : ClassMap<Models.SexStat>
	{
		public DailyStatisticMap()
		{
			// Format "s" writes the sortable ISO 8601 form, year first, down to whole seconds.
			Map(m => m.TimeStamp).Name(Resources.Date).TypeConverterOption.Format("s");
			Map(m => m.DayNumber).Name(Resources.Day);
			Map(m => m.Sex).Name(Resources.Sex);
			Map(m => m.Count).Name(Resources.Count);
			Map(m => m.Average).Name(Resources.Average + Unit);
			Map(m => m.Gain).Name(Resources.Gain + Unit);
			Map(m => m.Target).Name(Resources.Target + Unit);
			Map(m => m.Sigma).Name(Resources.StandardDeviationShort + Unit);
			// "0.0" keeps one decimal, so 12.345 is written as 12.3.
			Map(m => m.Cv).Name(Resources.Cv + " [%]").TypeConverterOption.Format("0.0");
			Map(m => m.Uniformity).Name(Resources.Uniformity + " [%]");
			// The histogram and the samples are nested objects, so they are excluded here and
			// written to their own files instead.
			Map(m => m.Histogram).Ignore();
			Map(m => m.Samples).Ignore();
		}
	}

	internal class DailyHistogramMap : ClassMap<Models.SexStat>
	{
		public DailyHistogramMap()
		{
			Map(m => m.TimeStamp).Ignore();
			Map(m => m.DayNumber).Name(Resources.Day);
			Map(m => m.Sex).Name(Resources.Sex);
			Map(m => m.Count).Ignore();
			Map(m => m.Average).Ignore();
			Map(m => m.Gain).Ignore();
			Map(m => m.Target).Ignore();
			Map(m => m.Sigma).Ignore();
			Map(m => m.Cv).Ignore();
			Map(m => m.Uniformity).Ignore();
			// References flattens the histogram's centre, step and slots into the same row as day
			// and sex.
			References<HistogramMap>(m => m.Histogram);
			Map(m => m.Samples).Ignore();
		}
	}

	internal class HistogramMap : ClassMap<Histogram>
	{
		public HistogramMap()
		{
			Map(m => m.Center).Name(Resources.Center + Unit);
			Map(m => m.Step).Name(Resources.Step + Unit);
			Map(m => m.Slots).Name(Resources.Slots);
		}
	}

	internal class DailySampleMap : ClassMap<DailySample>
	{
		public DailySampleMap()
		{
			Map(m => m.Day).Name(Resources.Day);
			Map(m => m.Sex).Name(Resources.Sex);
			Map(m => m.DateTime).Name(Resources.DateAndTime).TypeConverterOption.Format("s");
			
			Map(m => m.Weight).Name(Resources.Weight + Unit);
		}
	}

	/// <summary>
	/// Adds the owning record's day and sex to a single weighing, so each sample row can be read on
	/// its own.
	/// </summary>
	internal class DailySample : WeightRecord
	{
		public ushort Day { get; set; }
		public Sex Sex { get; set; }
	}
}
