/*
 * Exercises the BAT1 database on SQLite end to end: creation, weighings and manual results, scale
 * configurations, curves and flocks, setup, integrity checks, version updates, copying and
 * vacuuming. Each test instance gets its own temporary folder, made in the constructor and removed
 * in Dispose. Every test therefore starts from a new database file created by NewDatabase. Helpers
 * build a scale configuration with two files and one group, and sample lists with cycling flags
 * and one-minute spacing, which the tests save and compare with what loads back. Execute and
 * OverwriteFile work on the file below the database class to imitate older schemas and damaged
 * storage.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Database;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Curve;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat1.Library.Device.Models.Version;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models.Statistics;
using Xunit;
using Bat1Database = Syvilin.Bat1.Database.Database;
using File = Syvilin.Bat1.Library.Device.Models.Files.File;
using Setup = Syvilin.Bat1.Library.Device.Models.Setup;
using SortingMode = global::Bat1.Config.SortingMode;
using StatisticResult = Syvilin.Bat1.Library.Device.Models.StatisticResult;
using WeighingConfig = Syvilin.Bat1.Library.WeighingConfig;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 database (035) on SQLite, each test on its own file in a temporary folder.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A fixed start time lets the tests compare saved and loaded sample times exactly.
        /// </summary>
        private static readonly DateTime Started = new DateTime(2024, 3, 4, 8, 0, 0);

        /// <summary>
        /// A GUID in the folder name keeps test instances apart. xUnit makes a new instance for
        /// every test, so each test has a folder of its own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Syvilin.DatabaseTests." + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Deletes recursively, so every database and copy a test made in the folder goes with
            // it.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The file must be created before its tables. A rooted name, as the previous-version test
        /// passes, replaces the folder in Path.Combine.
        /// </summary>
        private Bat1Database NewDatabase(string name = "Bat1.db")
        {
            var database = new Bat1Database(Path.Combine(folder, name));
            database.CreateDatabase();
            database.CreateTables();
            return database;
        }

        private static ScaleConfig NewScaleConfig(string scaleName)
        {
            var config = new ScaleConfig
            {
                ScaleName = scaleName,
                WeighingConfig = new WeighingConfig(),
                DateSeparator1 = '.',
                DateSeparator2 = '.',
                TimeSeparator = ':',
                PowerOffTimeout = 300,
            };
            // The firmware is given in three parts here; the scale-config test overrides it with
            // two parts to check how a shorter version loads back.
            config.Version.Firmware = new Version(8, 1, 2);
            config.Version.Hardware = new Version(2, 3);
            config.Units.Units = WeightUnits.Kilogram;
            config.Units.Division = 0.001;
            config.PasswordConfig.Enable = true;
            config.PasswordConfig.Password = new byte[] { 1, 2, 3, 4 };
            config.StatisticConfig.UniformityRange = 10;
            config.WeighingConfig.WeightSorting.Mode = SortingMode.LightHeavy;
            config.WeighingConfig.WeightSorting.LowLimit = 1.5;
            config.WeighingConfig.WeightSorting.HighLimit = 2.5;
            // Each FileConfig is made from the configuration being built, so the files take its
            // settings.
            config.FileList.Add(new File("FILE1", "HOUSE 1", new FileConfig(config)));
            config.FileList.Add(new File("FILE2", "HOUSE 2", new FileConfig(config)));
            config.FileGroupList.Add("BOTH", "ALL FILES");
            // Group entries are positions in FileList, so 0 and 1 are FILE1 and FILE2 and must be
            // added after both files.
            config.FileGroupList.List[0].FileIndexList.AddRange(new[] { 0, 1 });
            return config;
        }

        /// <summary>
        /// Sample i weighs 1.0 + 0.25 * i, is flagged Light, Ok, Heavy in turn and is taken i
        /// minutes after from. Twelve samples therefore span 1.0 to 3.75 and eleven minutes.
        /// </summary>
        private static SampleList NewSamples(int count, DateTime from)
        {
            var flags = new[] { FilterFlag.Light, FilterFlag.Ok, FilterFlag.Heavy };
            var samples = new SampleList();
            for (var i = 0; i < count; i++)
            {
                samples.Add(new Sample { Weight = 1.0f + i * 0.25f, FlagItem = new FlagItem(flags[i % 3]), DateTime = from.AddMinutes(i) });
            }

            return samples;
        }

        private static Weighing NewWeighing(ScaleConfig config, string fileName, SampleList samples, string note)
        {
            var data = new WeighingData(-1, ResultType.NEW_SCALE, RecordSource.SAVE, config.GetFile(fileName), samples, config, note);
            return new Weighing(data);
        }

        /// <summary>
        /// Counts are compared first because the loop stops at the end of the shorter list and
        /// would not notice a missing sample.
        /// </summary>
        private static void AssertSamplesEqual(SampleList expected, SampleList actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            // First rewinds each list, and Read then advances it and reports whether a sample was
            // read.
            expected.First();
            actual.First();
            while (expected.Read() && actual.Read())
            {
                Assert.Equal(expected.Sample.Weight, actual.Sample.Weight);
                Assert.Equal(expected.Sample.FlagItem.Index, actual.Sample.FlagItem.Index);
                Assert.Equal(expected.Sample.DateTime, actual.Sample.DateTime);
            }
        }

        /// <summary>
        /// nameValues alternates a parameter name and its value. The connection is closed in
        /// finally, even when the command fails.
        /// </summary>
        private static void Execute(Bat1Database database, string commandText, params object[] nameValues)
        {
            database.Factory.OpenConnection();
            try
            {
                using (DbCommand command = database.Factory.CreateCommand(commandText))
                {
                    for (var i = 0; i < nameValues.Length; i += 2)
                    {
                        command.Parameters.Add(database.Factory.CreateParameter((string)nameValues[i], nameValues[i + 1]));
                    }

                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                database.Factory.CloseConnection();
            }
        }

        /// <summary>
        /// Overwrites length bytes from offset with one repeated filler byte, leaving the file size
        /// unchanged.
        /// </summary>
        private static void OverwriteFile(string file, long offset, int length)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Write))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                stream.Write(Enumerable.Repeat((byte)0xA5, length).ToArray(), 0, length);
            }
        }

        [Fact]
        public void CreateMakesAnEmptyDatabaseWithAllTablesAndDefaultSetup()
        {
            var database = NewDatabase();

            Assert.True(database.Exists());
            database.Factory.OpenConnection();
            try
            {
                var tables = new DatabaseTable[]
                {
                    database.FilesTable, database.ScaleConfigsTable, database.GroupsTable, database.GroupFilesTable,
                    database.WeighingsTable, database.SamplesTable, database.ManualResultsTable, database.SetupTable,
                    database.CurvesTable, database.CurvePointsTable, database.FlocksTable, database.FlockFilesTable,
                    database.SelectedFlocksTable, database.CategoriesTable, database.FleshingScoresTable,
                };
                // The table name is the failure message, so a missing table is named in the test
                // output.
                Assert.All(tables, table => Assert.True(table.Exists(), table.TableName));
                // A new database holds exactly the one default setup row.
                Assert.Equal(1, database.SetupTable.RowCount());
            }
            finally
            {
                database.Factory.CloseConnection();
            }

            Assert.Empty(database.ReadWeighingIdList());
            // No language is chosen yet, so the program asks for one.
            Assert.Equal(SwLanguage.UNDEFINED, database.LoadSetup().Language);
            // A database just made by this software is of this software's version, not newer.
            Assert.True(database.Update(out var version));
            Assert.Equal(SwVersion.Major, version.Major);
        }

        [Fact]
        public void SavedWeighingLoadsBackEqual()
        {
            var database = NewDatabase();
            var config = NewScaleConfig("SCALE A");
            var samples = NewSamples(12, Started);

            database.SaveWeighing(NewWeighing(config, "FILE2", samples, "MORNING"));

            var info = Assert.Single(database.ReadWeighingSearchInfo());
            Assert.Equal("FILE2", info.fileName);
            Assert.Equal("SCALE A", info.scaleName);
            Assert.Equal("MORNING", info.note);
            Assert.Equal(SortingMode.LightHeavy, info.SortingMode);
            Assert.Equal(Started, info.minDateTime);
            // The twelfth sample is eleven minutes after the first.
            Assert.Equal(Started.AddMinutes(11), info.maxDateTime);

            var loaded = database.LoadWeighing(info.id);
            Assert.Equal(ResultType.NEW_SCALE, loaded.WeighingData.ResultType);
            Assert.Equal("MORNING", loaded.WeighingData.Note);
            Assert.Equal("FILE2", loaded.WeighingData.File.Name);
            Assert.Equal("HOUSE 2", loaded.WeighingData.File.Note);
            AssertSamplesEqual(samples, loaded.WeighingData.SampleList);

            var loadedConfig = loaded.WeighingData.ScaleConfig;
            Assert.Equal("SCALE A", loadedConfig.ScaleName);
            Assert.Equal(WeightUnits.Kilogram, loadedConfig.Units.Units);
            Assert.Equal(new Version(8, 1, 2), loadedConfig.Version.Firmware);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, loadedConfig.PasswordConfig.Password);
            Assert.Equal(new[] { "FILE1", "FILE2" }, loadedConfig.FileList.List.Select(f => f.Name));
            Assert.Equal(new[] { 0, 1 }, Assert.Single(loadedConfig.FileGroupList.List).FileIndexList);

            // A weighing is found again by its file name and the time of its first sample.
            Assert.True(database.WeighingExists("FILE2", Started, out var id));
            Assert.Equal(info.id, id);
            // Only FILE2 holds a weighing, so FILE1 from the same configuration is not listed as
            // used.
            Assert.Equal(new[] { "FILE2" }, database.LoadUsedFileNameList());
        }

        [Fact]
        public void WeighingsAreUpdatedAndDeleted()
        {
            var database = NewDatabase();
            var config = NewScaleConfig("SCALE A");
            database.SaveWeighingList(new List<Weighing>
            {
                NewWeighing(config, "FILE1", NewSamples(3, Started), "FIRST"),
                NewWeighing(config, "FILE2", NewSamples(3, Started.AddDays(1)), "SECOND"),
            });
            var ids = database.ReadWeighingSearchInfo().Select(i => i.id).ToList();
            Assert.Equal(2, ids.Count);

            var newSamples = NewSamples(5, Started.AddHours(2));
            // The update replaces the samples and the file note, and the load below shows both
            // changed.
            database.UpdateWeighing(ids[0], "FILE1", "BARN", "EDITED", newSamples, config);
            var updated = database.LoadWeighing(ids[0]);
            Assert.Equal("EDITED", updated.WeighingData.Note);
            Assert.Equal("BARN", updated.WeighingData.File.Note);
            AssertSamplesEqual(newSamples, updated.WeighingData.SampleList);

            // An unknown id ends the transaction it began: the calls after it still work.
            database.UpdateWeighing(999, "FILE1", "", "", newSamples, config);
            // The list delete fails when one id is unknown, and the count below shows that the
            // known id was not deleted either.
            Assert.False(database.DeleteWeighings(new List<long> { ids[1], 999 }));
            Assert.Equal(2, database.ReadWeighingIdList().Count);

            Assert.True(database.DeleteWeighing(ids[0]));
            Assert.Null(database.LoadWeighing(ids[0]));
            // ReadWeighingIdList returns the loaded weighings themselves, so the one left can be
            // checked by its note.
            Assert.Equal("SECOND", Assert.Single(database.ReadWeighingIdList()).WeighingData.Note);

            // The last weighing takes its scale configuration and files with it.
            Assert.True(database.DeleteWeighings(new List<long> { ids[1] }));
            Assert.Empty(database.ReadWeighingIdList());
            Assert.Empty(database.LoadScaleNameList());
            Assert.Empty(database.LoadFileNameList());
        }

        [Fact]
        public void ManualResultsAreSavedAndLoadedWithTheirCategoryNames()
        {
            var database = NewDatabase();
            var results = new List<StatisticResult>
            {
                new StatisticResult(new FlagItem(FilterFlag.Category1) { Name = "SMALL" }, 40, 1.25f, 0.125f, 10f, 80, Started),
                new StatisticResult(new FlagItem((FilterFlag)129) { Name = "LARGE" }, 60, 2.5f, 0.25f, 10f, 90, Started),
            };

            // A manual weighing is saved from its results alone, with scale name, file name and
            // note, source, start time, note and units.
            database.SaveWeighing("SCALE M", new NameNote("HALL", "BY HAND"), RecordSource.IMPORT, Started, "TYPED", WeightUnits.Gram, results);

            var id = Assert.Single(database.ReadWeighingSearchInfo()).id;
            var loaded = database.LoadWeighing(id);
            Assert.Equal(ResultType.MANUAL, loaded.WeighingData.ResultType);
            Assert.Equal(RecordSource.IMPORT, loaded.WeighingData.RecordSource);
            Assert.Equal("HALL", loaded.WeighingData.File.Name);
            Assert.Equal(WeightUnits.Gram, loaded.WeighingData.ScaleConfig.Units.Units);

            // The loaded results also hold the group totals made from them.
            var loadedResults = loaded.WeighingResults.StatisticResultList.Where(r => r.Flag.IsCategoryFlag).ToList();
            // Filtering on category flags leaves the two saved results, in the order they were
            // saved.
            Assert.Equal(new[] { "SMALL", "LARGE" }, loadedResults.Select(r => r.Flag.Name));
            Assert.Equal(new[] { 40, 60 }, loadedResults.Select(r => r.Count));
            Assert.Equal(new[] { 1.25f, 2.5f }, loadedResults.Select(r => r.Average));
            Assert.Equal(new[] { 80f, 90f }, loadedResults.Select(r => r.Uniformity));
            Assert.Equal(Started, loadedResults[0].WeighingStarted);
        }

        [Fact]
        public void ScaleConfigIsSavedLoadedAndDeletedByName()
        {
            var database = NewDatabase();
            var config = NewScaleConfig("SCALE C");
            // A scale may report its firmware version in two parts.
            config.Version.Firmware = new Version(7, 2);

            database.SaveScaleConfig(config, "PRESET");

            Assert.Equal(new[] { "PRESET" }, database.LoadPredefinedScaleConfigNameList());
            // The lower-case name is still found, so this name lookup ignores case.
            Assert.True(database.ScaleConfigExists("preset"));
            var loaded = database.LoadScaleConfig(database.GetPredefinedScaleConfigId("PRESET"));
            Assert.Equal("SCALE C", loaded.ScaleName);
            // A two-part firmware version loads back with a build part of 0.
            Assert.Equal(new Version(7, 2, 0), loaded.Version.Firmware);
            Assert.Equal(300, loaded.PowerOffTimeout);
            Assert.Equal('.', loaded.DateSeparator1);
            // Hardware version 2.3 gives 2 * 10 + 3 = 23.
            Assert.Equal(23, loaded.Version.Hardware.Major * 10 + loaded.Version.Hardware.Minor);
            Assert.True(loaded.PasswordConfig.Enable);
            Assert.Equal(SortingMode.LightHeavy, loaded.WeighingConfig.WeightSorting.Mode);
            Assert.Equal(2.5, loaded.WeighingConfig.WeightSorting.HighLimit);
            Assert.Equal(new[] { "HOUSE 1", "HOUSE 2" }, loaded.FileList.List.Select(f => f.Note));
            Assert.Equal("BOTH", Assert.Single(loaded.FileGroupList.List).Name);

            database.DeleteScaleConfig("PRESET");

            Assert.Empty(database.LoadPredefinedScaleConfigNameList());
            Assert.False(database.ScaleConfigExists("PRESET"));
            // Deleting the preset also removes the files that belonged to it.
            Assert.Empty(database.LoadFileNameList());
        }

        [Fact]
        public void CurvesAndFlocksAreSavedUpdatedSelectedAndDeleted()
        {
            var database = NewDatabase();
            var curve = new Curve("COBB", WeightUnits.Kilogram) { Note = "BROILERS" };
            curve.Add(0, 0.04f);
            curve.Add(7, 0.18f);
            // Passed by ref, so curve afterwards refers to the saved curve whose Id is used later
            // in this test.
            database.SaveCurve(ref curve);

            // Adding a point and updating leaves three points in the stored curve.
            curve.Add(14, 0.45f);
            curve.Note = "UPDATED";
            database.UpdateCurve(curve);
            var loadedCurve = Assert.Single(database.LoadCurveList().List);
            Assert.Equal("UPDATED", loadedCurve.Note);
            Assert.Equal(new[] { 0, 7, 14 }, loadedCurve.PointList.Select(p => p.Day));
            Assert.Equal(0.45f, loadedCurve.PointList[2].Weight);

            var config = NewScaleConfig("SCALE F");
            // The weighing in FILE1 lies within the flock's ten-day span, so
            // ReadWeighingIdList(flock) finds it.
            database.SaveWeighing(NewWeighing(config, "FILE1", NewSamples(3, Started), ""));
            var flock = new FlockDefinition("HOUSE 1") { Note = "SPRING", StartedDay = 3, CurveDefault = curve };
            flock.Add("FILE1", Started.Date, Started.Date.AddDays(10));
            // Marking the flock current is what puts it in LoadCurrentFlockList below.
            flock.SetCurrent();
            database.SaveFlock(ref flock);
            flock.Note = "CURRENT";
            database.UpdateFlock(flock);

            var loadedFlock = Assert.Single(database.LoadFlockList().List);
            Assert.Equal("CURRENT", loadedFlock.Note);
            Assert.Equal(3, loadedFlock.StartedDay);
            Assert.Equal(3, loadedFlock.CurveDefault.PointList.Count);
            // No female curve was set, so it loads back as null.
            Assert.Null(loadedFlock.CurveFemales);
            Assert.Equal("FILE1", Assert.Single(loadedFlock.FlockFileList).FileName);
            Assert.Single(database.ReadWeighingIdList(loadedFlock));
            Assert.Single(database.LoadCurrentFlockList().List);
            // FlocksWithCurve counts the flocks that use the curve, here the one saved above.
            Assert.Equal(1, database.FlocksWithCurve(curve.Id));

            // Every flock is selected, and the selection loads back with the same flock id.
            database.SaveSelectedFlocks(database.LoadFlockList());
            Assert.Equal(flock.Id, Assert.Single(database.LoadSelectedFlocks().List).Id);

            // A deleted curve is taken off the flocks that used it.
            database.DeleteCurve(curve.Id);
            Assert.Empty(database.LoadCurveList().List);
            Assert.Null(Assert.Single(database.LoadFlockList().List).CurveDefault);

            database.DeleteFlock(flock.Id);
            Assert.Equal(0, database.FlockCount());
            // Deleting the flock removes it from the selection as well.
            Assert.Empty(database.LoadSelectedFlocks().List);
        }

        [Fact]
        public void SetupIsSavedAndLoadedAndAResetTableIsRebuilt()
        {
            var database = NewDatabase();
            var setup = new Setup
            {
                Language = SwLanguage.GERMAN,
                ManualUnits = WeightUnits.Gram,
                CurveUnits = WeightUnits.Pound,
                ExportFormat = ExportFormat.CSV,
            };
            // The CSV settings are taken from a template so that the loaded settings can be
            // compared with the same template.
            setup.CsvConfig = setup.CsvConfigOpenOfficeTemplate;

            database.SaveSetup(setup);

            var loaded = database.LoadSetup();
            Assert.Equal(SwLanguage.GERMAN, loaded.Language);
            Assert.Equal(WeightUnits.Gram, loaded.ManualUnits);
            Assert.Equal(WeightUnits.Pound, loaded.CurveUnits);
            Assert.Equal(ExportFormat.CSV, loaded.ExportFormat);
            Assert.Equal(setup.CsvConfigOpenOfficeTemplate, loaded.CsvConfig);

            // A setup table that no longer holds exactly one row is rebuilt with the defaults.
            Execute(database, "INSERT INTO Setup SELECT * FROM Setup");
            // Duplicating the only row leaves two, so CheckSetup rebuilds the table and the saved
            // German language is lost.
            database.CheckSetup();
            Assert.Equal(SwLanguage.UNDEFINED, database.LoadSetup().Language);
        }

        [Fact]
        public void IntegrityCheckPassesAGoodFileAndFailsDamagedOnes()
        {
            var database = NewDatabase();
            // 600 samples make the file longer than its first page, so there is data for the page
            // damage below to hit.
            database.SaveWeighing(NewWeighing(NewScaleConfig("SCALE I"), "FILE1", NewSamples(600, Started), ""));
            Assert.True(database.CheckIntegrity());

            var damagedPages = Path.Combine(folder, "pages.db");
            database.Copy(damagedPages);
            // Everything after the first 4096 bytes, the default SQLite page size, is overwritten,
            // so only the first page is left intact.
            OverwriteFile(damagedPages, 4096, (int)new FileInfo(damagedPages).Length - 4096);
            // A new database object on the copy opens the existing file without creating it.
            Assert.False(new Bat1Database(damagedPages).CheckIntegrity());

            var damagedHeader = Path.Combine(folder, "header.db");
            database.Copy(damagedHeader);
            // The first 100 bytes are the SQLite file header.
            OverwriteFile(damagedHeader, 0, 100);
            Assert.False(new Bat1Database(damagedHeader).CheckIntegrity());
        }

        [Fact]
        public void DatabaseOfAnOlderVersionIsUpdatedAndANewerOneRefused()
        {
            var database = NewDatabase();
            var config = NewScaleConfig("SCALE U");
            database.SaveWeighing(NewWeighing(config, "FILE1", NewSamples(4, Started), "OLD"));

            // Back to the schema of version 7.0.0: without the columns and tables that later
            // versions added.
            Execute(database, "ALTER TABLE Setup DROP COLUMN DatabaseVersion");
            Execute(database, "ALTER TABLE Setup DROP COLUMN Language");
            // The stored version is set to 7.0.0 so that Update treats the file as that version.
            Execute(database, "UPDATE Setup SET MajorVersion = @Major, MinorVersion = @Minor, BuildVersion = @Build", "@Major", 7, "@Minor", 0, "@Build", 0);
            Execute(database, "ALTER TABLE Files DROP COLUMN EnableMoreBirds");
            Execute(database, "ALTER TABLE Weighings DROP COLUMN RecordSource");
            foreach (var column in new[] { "ActiveFileIndex", "WeighingCapacity", "NumberOfBirds", "LowLimit", "HighLimit" })
            {
                Execute(database, "ALTER TABLE ScaleConfigs DROP COLUMN " + column);
            }

            foreach (var table in new[] { "SelectedFlocks", "Categories", "FleshingScore" })
            {
                Execute(database, "DROP TABLE " + table);
            }

            database.CheckSetup();
            // Update succeeds and reports the version the file had before it ran, with four parts.
            Assert.True(database.Update(out var oldVersion));
            Assert.Equal("7.0.0.0", oldVersion.ToString());

            Assert.True(database.CheckIntegrity());
            var loaded = Assert.Single(database.ReadWeighingIdList());
            Assert.Equal("OLD", loaded.WeighingData.Note);
            // The restored columns take their defaults: SAVE as the record source, -1 as the
            // active file and English as the language, unlike the undefined language of a new
            // database.
            Assert.Equal(RecordSource.SAVE, loaded.WeighingData.RecordSource);
            Assert.Equal(-1, loaded.WeighingData.ScaleConfig.ActiveFileIndex);
            Assert.Equal(4, loaded.WeighingData.SampleList.Count);
            Assert.Equal(SwLanguage.ENGLISH, database.LoadSetup().Language);
            // A second call now finds the current major version, so the stored version was raised
            // by the update.
            Assert.True(database.Update(out var updatedVersion));
            Assert.Equal(SwVersion.Major, updatedVersion.Major);

            // A database from a newer version is left as it is.
            Execute(database, "UPDATE Setup SET MajorVersion = @Major", "@Major", SwVersion.Major + 1);
            // Update returns false for the newer file and still reports the version it found.
            Assert.False(database.Update(out var newerVersion));
            Assert.Equal(SwVersion.Major + 1, newerVersion.Major);
        }

        [Fact]
        public void CopyMakesAWholeDatabaseAndVacuumShrinksTheFile()
        {
            var database = NewDatabase();
            // 3000 samples make the deleted weighing large enough that vacuuming frees a
            // noticeable part of the file.
            database.SaveWeighing(NewWeighing(NewScaleConfig("SCALE V"), "FILE1", NewSamples(3000, Started), "BIG"));
            var id = Assert.Single(database.ReadWeighingSearchInfo()).id;

            var copyFile = Path.Combine(folder, "copy.db");
            database.Copy(copyFile);
            var copy = new Bat1Database(copyFile);
            Assert.True(copy.CheckIntegrity());
            // The copy is opened on its own and holds the whole weighing under the same id.
            Assert.Equal(3000, copy.LoadWeighing(id).WeighingData.SampleList.Count);

            Assert.True(database.DeleteWeighing(id));
            var sizeBefore = new FileInfo(database.DatabaseFileName).Length;
            database.Vacuum();
            // Deleting alone does not shrink the file; Vacuum is what makes it smaller.
            Assert.True(new FileInfo(database.DatabaseFileName).Length < sizeBefore);
            Assert.True(database.CheckIntegrity());
            // The copy is a separate file, so deleting from the original leaves the copy's
            // weighing in place.
            Assert.Single(copy.ReadWeighingIdList());
        }

        [Fact]
        public void PreviousVersionCheckerFindsTheDatabaseOfAnOlderMajorVersion()
        {
            // The current folder ends in "V" and the software's major version, and the checker
            // looks for an older sibling folder named the same way.
            var currentFolder = Path.Combine(folder, "Syvilin", "Bat1", "V" + SwVersion.Major);
            var checker = new PreviousVersionChecker(currentFolder, "Bat1.db");
            // No older folder exists yet, so nothing is found.
            Assert.False(checker.FindPreviousDatabaseVersion());

            var previousFolder = Path.Combine(folder, "Syvilin", "Bat1", "V7");
            Directory.CreateDirectory(previousFolder);
            // A full path is passed, so the database is made in the V7 folder rather than the test
            // folder.
            NewDatabase(Path.Combine(previousFolder, "Bat1.db"));

            Assert.True(checker.FindPreviousDatabaseVersion());
            Assert.Equal(7, checker.PreviousVersion.MajorVersion);
            Assert.Equal(Path.Combine(previousFolder, "Bat1.db"), checker.PreviousVersion.File);
            // A database of major version 7 is not newer than this software.
            Assert.False(PreviousVersionChecker.IsDatabaseNewerThanSoftware(new DatabaseVersion { Major = 7 }));
        }
    }
}
