/*
 * Keeps a list of T in a semicolon-separated CSV file with no header row, mirrored in the items
 * cache inherited from BaseFileRepository. Load reads the file once and then serves copies of the
 * cache, Save rewrites the file and the cache, and Append adds one row at the end. Each body runs
 * through SynchroOp. Dates are written in the sortable "s" pattern, while reading uses CsvHelper's
 * default parsing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;

namespace Syvilin.Bat.Repository.Csv
{
    public class CsvRepository<T> : BaseFileRepository<T>
    {
        private const string DefaultDelimiter = ";";

        /// <summary>
        /// Shared by SetConversion across the four date types, so written dates use the
        /// culture-independent "s" pattern.
        /// </summary>
        private readonly TypeConverterOptions dateTimeOption = new TypeConverterOptions { Formats = new[] { "s" } };

        /// <summary>
        /// Invariant culture keeps numbers and dates the same on any machine, and with no header
        /// record fields are matched to members by position.
        /// </summary>
        private readonly CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = DefaultDelimiter,
            HasHeaderRecord = false,
        };

        public CsvRepository(string fileName) : base(fileName) { }

        public void Append(T data)
        {
            // Checked before SynchroOp, so a null record throws without touching the file or the
            // cache.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            SynchroOp<bool>(() =>
            {
                // Fills the cache from the file before writing, so the new row is not read back
                // and then added a second time by the InsertData call below.
                if (items == null)
                {
                    this.items = new BlockingCollection<T>();
                    if (File.Exists(FileName))
                    {
                        using (StreamReader textReader = new StreamReader(FileName))
                        {
                            using (CsvReader reader = new CsvReader(textReader, config))
                            {
                                InsertData(reader.GetRecords<T>());
                            }
                        }
                    }
                }

                List<T> entry = new List<T> { data };
                // FileMode.Append creates a missing file, and with no header the new row simply
                // follows the existing ones.
                using (FileStream stream = File.Open(FileName, FileMode.Append))
                {
                    using (StreamWriter textWriter = new StreamWriter(stream))
                    {
                        using (CsvWriter writer = new CsvWriter(textWriter, config))
                        {
                            this.SetConversion(writer);
                            writer.WriteRecords(entry);
                        }
                    }
                }

                InsertData(entry);
                return true;
            });
        }

        public override IEnumerable<T> Load()
        {
            return SynchroOp<IEnumerable<T>>(() =>
            {
                if (items != null)
                {
                    return this.items.ToList();
                }

                if (!File.Exists(FileName))
                {
                    return Enumerable.Empty<T>();
                }

                ClearItems();

                var conf = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    HasHeaderRecord = false,
                    Delimiter = DefaultDelimiter,
                };

                // GetRecords reads lazily, so InsertData is called while the reader is still open.
                using (StreamReader textReader = new StreamReader(FileName))
                {
                    using (CsvReader reader = new CsvReader(textReader, conf))
                    {
                        var content = reader.GetRecords<T>();
                        InsertData(content);
                    }
                }

                return this.items.ToList();
            });
        }

        public override void Save(IEnumerable<T> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            SynchroOp<bool>(() =>
            {
                ClearItems();
                // Opening a StreamWriter on a path truncates the file, so old rows are replaced,
                // not extended.
                using (StreamWriter stream = new StreamWriter(FileName))
                {
                    using (CsvWriter writer = new CsvWriter(stream, config))
                    {
                        SetConversion(writer);
                        writer.WriteRecords(data);
                    }
                }

                InsertData(data);
                return true;
            });
        }

        /// <summary>
        /// Applies the "s" format to DateTime, DateTimeOffset and their nullable forms on this
        /// writer only, and it must run before WriteRecords to have any effect.
        /// </summary>
        private void SetConversion(CsvWriter writer)
        {
            writer.Context.TypeConverterOptionsCache.AddOptions(typeof(DateTime), dateTimeOption);
            writer.Context.TypeConverterOptionsCache.AddOptions(typeof(DateTime?), dateTimeOption);
            writer.Context.TypeConverterOptionsCache.AddOptions(typeof(DateTimeOffset), dateTimeOption);
            writer.Context.TypeConverterOptionsCache.AddOptions(typeof(DateTimeOffset?), dateTimeOption);
        }
    }
}
