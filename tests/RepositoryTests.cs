/*
 * Round-trips a small Entry record through the JSON and CSV repositories, checking that dates,
 * enum values and Version objects come back equal. Each test writes to its own temporary file
 * named by a GUID and deletes it at the end. The CSV test also checks that Append adds after
 * records written by Save. It checks this too for a new repository that appends before loading
 * anything.
 */
using System;
using System.IO;
using System.Linq;
using Syvilin.Bat.Repository.Csv;
using Syvilin.Bat.Repository.Json;
using Xunit;

namespace Syvilin.Tests
{
    public class RepositoryTests
    {
        public enum Kind { Scale, Sensor }

        /// <summary>
        /// Entry mixes an int, a DateTime, an enum and a Version so that each kind of conversion is
        /// covered.
        /// </summary>
        public class Entry
        {
            public int Id { get; set; }
            public DateTime Time { get; set; }
            public Kind Kind { get; set; }
            public Version Version { get; set; }
        }

        private static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        [Fact]
        public void JsonRepositorySavesAndLoadsBackWithVersionsAndEnumNames()
        {
            var file = TempFile();
            var entry = new Entry { Id = 1, Time = new DateTime(2024, 1, 31, 12, 0, 0), Kind = Kind.Sensor, Version = new Version(2, 1, 0) };
            new JsonRepository<Entry>(file).Save(new[] { entry });

            // The enum is written as its name, not its number.
            Assert.Contains("\"Sensor\"", File.ReadAllText(file));
            var loaded = new JsonRepository<Entry>(file).Load().Single();
            Assert.Equal(entry.Version, loaded.Version);
            Assert.Equal(entry.Time, loaded.Time);
            Assert.Equal(Kind.Sensor, loaded.Kind);
            File.Delete(file);
        }

        [Fact]
        public void CsvRepositoryAppendsAndLoadsBack()
        {
            var file = TempFile();
            var repository = new CsvRepository<Entry>(file);
            repository.Save(new[] { new Entry { Id = 1, Time = new DateTime(2024, 1, 31, 12, 0, 0), Kind = Kind.Scale, Version = new Version(1, 0) } });
            repository.Append(new Entry { Id = 2, Time = new DateTime(2024, 2, 1, 8, 30, 0), Kind = Kind.Sensor, Version = new Version(1, 1) });

            // Records are separated by semicolons and dates are in ISO form, and the file starts
            // with the first record, so there is no header line.
            Assert.StartsWith("1;2024-01-31T12:00:00;", File.ReadAllText(file));
            var loaded = new CsvRepository<Entry>(file).Load().ToList();
            Assert.Equal(new[] { 1, 2 }, loaded.Select(e => e.Id));
            Assert.Equal(new DateTime(2024, 2, 1, 8, 30, 0), loaded[1].Time);
            Assert.Equal(Kind.Sensor, loaded[1].Kind);
            // A repository that first appends still loads the records already in the file.
            var appending = new CsvRepository<Entry>(file);
            appending.Append(new Entry { Id = 3, Time = new DateTime(2024, 2, 2, 9, 0, 0), Kind = Kind.Scale, Version = new Version(1, 2) });
            // The load returns all three records: the two already in the file and the one just
            // appended.
            Assert.Equal(new[] { 1, 2, 3 }, appending.Load().Select(e => e.Id));
            File.Delete(file);
        }
    }
}
