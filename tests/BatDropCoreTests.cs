/*
 * Runs the drop app's repository, feedback upload and update agent end to end against the real
 * data folder under the common application-data directory. The constructor deletes that folder and
 * creates a per-test scratch folder, and Dispose removes both, so no test sees files left by
 * another. xUnit runs the tests of one class one at a time, which is what lets them share the
 * fixed folder path. Repository tests save and load through DataContext and check the version
 * stamp in Info.json. The feedback test sends uploads to a local S3 server in scratch, and the
 * heartbeat test serves an update package from scratch to the agent through heartbeat.json.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Bat2.Module.Model.Enums;
using Newtonsoft.Json.Linq;
using NLog;
using Syvilin.Bat.Drop.Core;
using Syvilin.Bat.Drop.Core.Diagnostics;
using Syvilin.Bat.Drop.Core.Heartbeat;
using Syvilin.Bat.Drop.Repository;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Repository.Json;
using Syvilin.Logging;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT2 program's (024) data folder, repository, feedback upload and heartbeat agent, used as its App and
    /// AppBootstrapper use them. They share the one data folder (%ProgramData%\Syvilin\BatDrop), so each test
    /// starts from a missing folder.
    /// </summary>
    public class BatDropCoreTests : IDisposable
    {
        /// <summary>
        /// Built from DataHelper's company and app names, the same parts the app uses for its data
        /// path. This lets the tests inspect and delete exactly what DataContext, Sender and Agent
        /// write.
        /// </summary>
        private static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DataHelper.CompanyName, DataHelper.AppName);

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder. It holds
        /// the server side of a test: uploaded zips or the update packages on offer.
        /// </summary>
        private readonly string scratch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A free TCP port, used by the S3 server in the feedback test and by the heartbeat server
        /// in the update test.
        /// </summary>
        private readonly int port = HeartbeatTests.FreePort();

        public BatDropCoreTests()
        {
            // With the folder missing, DataContext takes its first-start path and finds no files
            // from an earlier test.
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }

            Directory.CreateDirectory(scratch);
        }

        public void Dispose()
        {
            // Directory.Delete throws DirectoryNotFoundException on a missing folder. Each test
            // must therefore leave both folders in place, either directly or through DataContext.
            Directory.Delete(scratch, true);
            Directory.Delete(DataFolder, true);
        }

        [Fact]
        public void FirstStartCreatesTheRepositoryAndASecondStartReadsBackDevicesAndTemplates()
        {
            // One device with one daily statistic, so a string, a Version, an enum and a double
            // inside a nested list can all be checked after the round trip.
            var device = new Device { DownloadTimeStamp = new DateTimeOffset(2024, 3, 1, 8, 0, 0, TimeSpan.Zero), WeighingStatus = WeighingStatus.Weighing };
            // IdentificationNumber is a string in the current model. The migration test below
            // stores it as a JSON number in the old format.
            device.Configuration = new Configuration { Name = "Hall 1", IdentificationNumber = "17", Type = HardwareVersion.Modbus, FirmwareVersion = new Version(1, 5, 3) };
            device.Statistics.Add(new DailyStatistic { DayNumber = 12, FemaleStatistic = new Stat { Count = 80, Average = 1.25 } });
            var template = new Template
            {
                SelectedFirmware = ConfigVersion.v15x,
                SelectedType = "Modbus",
                Configuration = new Configuration { Name = "Broilers", FirmwareVersion = new Version(1, 5) }
            };

            // The first context is disposed before the second opens, and the second reads only
            // what is on disk. The saves must therefore have reached the files by the end of this
            // block.
            using (var first = new DataContext())
            {
                first.Devices.Save(new[] { device });
                first.Templates.Save(new[] { template });
            }

            // Info.json holds a JSON array, and its first element's RepositoryVersion is the
            // current repository version, 2.1.0.
            Assert.Equal("2.1.0", (string)JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "Repository", "Info.json")))[0]["RepositoryVersion"]);

            using (var second = new DataContext())
            {
                var readDevice = second.Devices.Load().Single();
                Assert.Equal("Hall 1", readDevice.Configuration.Name);
                Assert.Equal(new Version(1, 5, 3), readDevice.Configuration.FirmwareVersion);
                Assert.Equal(WeighingStatus.Weighing, readDevice.WeighingStatus);
                Assert.Equal(1.25, readDevice.Statistics.Single().FemaleStatistic.Average);

                var readTemplate = second.Templates.Load().Single();
                Assert.Equal(ConfigVersion.v15x, readTemplate.SelectedFirmware);
                Assert.Equal(new Version(1, 5), readTemplate.Configuration.FirmwareVersion);
                // Nothing was saved to Bat2ConnectTemplates, so loading it must give an empty
                // collection. A null result would make Assert.Empty throw.
                Assert.Empty(second.Bat2ConnectTemplates.Load());
            }
        }

        [Fact]
        public void RepositoryOfVersion100IsMigratedOnStart()
        {
            // Writes a repository by hand in the 1.0.0 layout: IdentificationNumber as a JSON
            // number, enums as names, and each sample's time split into Hour and Minute.
            var repository = Path.Combine(DataFolder, "Repository");
            Directory.CreateDirectory(repository);
            File.WriteAllText(Path.Combine(repository, "Info.json"), "[{\"RepositoryVersion\":\"1.0.0\"}]");
            File.WriteAllText(Path.Combine(repository, "Devices.json"),
                "[{\"DownloadTimeStamp\":\"2021-05-03T10:00:00+02:00\",\"WeighingStatus\":\"Paused\"," +
                "\"Configuration\":{\"Name\":\"Hall 2\",\"IdentificationNumber\":42,\"Type\":\"Gsm\",\"FirmwareVersion\":\"1.1.0\",\"Flocks\":[]}," +
                "\"Statistics\":[{\"DayNumber\":7,\"TimeStamp\":\"2021-05-03T00:00:00+02:00\"," +
                "\"FemaleStatistic\":{\"Count\":2,\"Average\":0.5,\"Samples\":[{\"Hour\":6,\"Minute\":30,\"Weight\":0.45}]},\"MaleStatistic\":null}]}]");
            File.WriteAllText(Path.Combine(repository, "Templates.json"),
                "[{\"SelectedFirmware\":\"v11x\",\"SelectedType\":\"Gsm\",\"Configuration\":{\"Name\":\"Layers\",\"IdentificationNumber\":7,\"Flocks\":[]}}]");

            // Opening the context is what runs the migration; the test never calls it directly.
            using (var context = new DataContext())
            {
                var device = context.Devices.Load().Single();
                // The numeric 42 of the old file comes back as the string "42".
                Assert.Equal("42", device.Configuration.IdentificationNumber);
                Assert.Equal(new Version(1, 1, 0), device.Configuration.FirmwareVersion);
                Assert.Equal(WeighingStatus.Paused, device.WeighingStatus);
                var day = device.Statistics.Single();
                Assert.Null(day.MaleStatistic);
                // The sample's DateTime is the day part of the statistic's TimeStamp plus Hour 6
                // and Minute 30, which gives 06:30. The +02:00 offset does not appear in the
                // expected DateTime.
                Assert.Equal(new DateTime(2021, 5, 3, 6, 30, 0), day.FemaleStatistic.Samples.Single().DateTime);

                var template = context.Templates.Load().Single();
                Assert.Equal("7", template.Configuration.IdentificationNumber);
                Assert.Equal(ConfigVersion.v11x, template.SelectedFirmware);
            }

            // After migrating, the context rewrites Info.json with the current version.
            Assert.Equal("2.1.0", (string)JArray.Parse(File.ReadAllText(Path.Combine(repository, "Info.json")))[0]["RepositoryVersion"]);
        }

        [Fact]
        public void TemplatesMigratedFrom200To220AreKept()
        {
            var repository = Path.Combine(DataFolder, "Repository");
            Directory.CreateDirectory(repository);
            var templates = Path.Combine(repository, "Templates.json");
            // Writes Templates.json with the current JsonRepository, so the migration step gets a
            // file already in the current template format.
            new JsonRepository<Template>(templates).Save(new[] { new Template { SelectedType = "Gsm", SelectedFirmware = ConfigVersion.v15x } });
            // Reached by its full type name through reflection. If the type is renamed, GetType
            // returns null and the next line fails with a NullReferenceException.
            var migration = typeof(DataContext).Assembly.GetType("Syvilin.Bat.Drop.Repository.Migration.Migration200To220");

            // Migrate is static, so Invoke gets null as its target. Its one argument is the path
            // of the templates file, and it returns a bool.
            Assert.True((bool)migration.GetMethod("Migrate").Invoke(null, new object[] { templates }));

            // A fresh repository reloads the file, checking that SelectedType survived the
            // rewrite.
            Assert.Equal("Gsm", new JsonRepository<Template>(templates).Load().Single().SelectedType);
        }

        [Fact]
        public void FeedbackIsUploadedAsAZipWithTheTextTheLogsAndTheRepository()
        {
            // Logs go under DataHelper.DataPath with BatDrop as the log name. The log file then
            // lands where Sender collects logs, as Logs/BatDrop.log in the zip.
            var configuration = new SyvilinLoggerConfiguration(DataHelper.DataPath, string.Empty, "BatDrop", new Version(2, 0));
            LogManager.Configuration = configuration.InitConfiguration();
            // Sender takes its upload URL from this process-wide variable, which here points at
            // the local S3 server on this test's port.
            Environment.SetEnvironmentVariable("SYVILIN_S3_SERVICE_URL", $"http://127.0.0.1:{port}");
            try
            {
                // The S3 server keeps uploads under scratch. The open DataContext creates the
                // repository, so Repository/Info.json is there to be zipped.
                using (var server = new S3Server.Server(port, scratch))
                using (new DataContext())
                {
                    server.Start();
                    LogManager.GetLogger("test").Info("Application is started");
                    // Flushed so that the log line is on disk before Sender copies the log folder.
                    LogManager.Flush();

                    // The empty fourth argument is why the zip below has no telephone.txt.
                    // GetResult blocks until the upload has finished.
                    new Sender().SendDiagnosticAsync(true, "Works well", "farmer@example.org", string.Empty, true).GetAwaiter().GetResult();
                }

                // The upload is stored under the bucket folder diagdata.example with the key
                // prefix upload. Single requires exactly one uploaded file.
                var upload = Directory.GetFiles(Path.Combine(scratch, "diagdata.example", "upload")).Single();
                Assert.Matches(@"^bat_drop_\S+_True_\S+\.zip$", Path.GetFileName(upload));
                using (var zip = ZipFile.OpenRead(upload))
                {
                    Assert.Equal("Works well", new StreamReader(zip.GetEntry("feedback.txt").Open()).ReadToEnd());
                    Assert.Equal("farmer@example.org", new StreamReader(zip.GetEntry("email.txt").Open()).ReadToEnd());
                    Assert.Null(zip.GetEntry("telephone.txt"));
                    // Backslashes are replaced before comparing, because the zip may store entry
                    // names with Windows separators.
                    var log = zip.Entries.Single(e => e.FullName.Replace('\\', '/') == "Logs/BatDrop.log");
                    Assert.Contains("Application is started", new StreamReader(log.Open()).ReadToEnd());
                    Assert.Contains(zip.Entries, e => e.FullName.Replace('\\', '/') == "Repository/Info.json");
                }

                // Sender builds the archive in DiagTemp and DiagTemp.zip inside the data folder,
                // and both must be gone once the send returns.
                Assert.False(Directory.Exists(Path.Combine(DataFolder, "DiagTemp")));
                Assert.False(File.Exists(Path.Combine(DataFolder, "DiagTemp.zip")));
            }
            finally
            {
                // Environment variables and the NLog configuration are process-wide, so they are
                // reset even when an assertion fails.
                Environment.SetEnvironmentVariable("SYVILIN_S3_SERVICE_URL", null);
                LogManager.Configuration = null;
            }
        }

        [Fact]
        public void HeartbeatDownloadsAnOfferedUpdateAndTheNextStartRunsTheSilentUpdateUpToTheRestartRegistration()
        {
            // Files in this folder are what the heartbeat server offers as updates. The file name
            // carries version 99.1.0.
            var updates = Path.Combine(scratch, "updates");
            Directory.CreateDirectory(updates);
            File.WriteAllText(Path.Combine(updates, "bat_drop_99.1.0.msixbundle"), "new package");
            Directory.CreateDirectory(DataFolder);
            // Pointed at the server as the BAT1 program is, through heartbeat.json in the data folder.
            File.WriteAllText(Path.Combine(DataFolder, "heartbeat.json"),
                "{\"Heartbeat\":{\"Endpoints\":[{\"Type\":\"Settings\",\"Address\":\"http://127.0.0.1:" + port + "/v1/\"}]}}");
            // The folder named by SYVILIN_STANDINS_DIR is checked at the end for a
            // packagemanager.log.
            var standIns = Path.Combine(scratch, "standins");
            Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", standIns);
            try
            {
                // The agent and server are disposed before the files are checked, so the agent has
                // finished writing heartbeat.json by then.
                using (var server = new HeartbeatServer.Server(port, updates))
                using (var agent = new Agent())
                {
                    server.Start();
                    agent.Init();
                    agent.EnableHeartbeat();
                    // Polls every 100 ms, at most 300 times (30 seconds), until the agent reports
                    // the download done.
                    for (var i = 0; i < 300 && !agent.UpdateIsReady; i++)
                    {
                        Thread.Sleep(100);
                    }

                    Assert.True(agent.UpdateIsReady);
                    // The whole download came from a single heartbeat.
                    Assert.Equal(1, server.Heartbeats);
                }

                // The package is saved under Update in the data folder, with the name it was
                // served under.
                var update = Path.Combine(DataFolder, "Update", "bat_drop_99.1.0.msixbundle");
                Assert.Equal("new package", File.ReadAllText(update));
                var saved = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "heartbeat.json")));
                // The agent has rewritten heartbeat.json with the package's full path, the offered
                // version and the endpoint. The endpoint is now stored without the trailing slash
                // of /v1/.
                Assert.Equal(update, (string)saved["UpdateFullName"]);
                Assert.Equal("99.1.0", (string)saved["Heartbeat"]["UpdateInfo"]["Version"]);
                Assert.Equal($"http://127.0.0.1:{port}/v1", (string)saved["Heartbeat"]["Endpoints"][0]["Address"]);

                // The next start finds the update ready and newer: the silent update registers the restart first,
                // a kernel32 call this machine lacks, so the package manager is not reached here.
                using (var next = new Agent())
                {
                    // Init reads the heartbeat.json saved by the first agent, including
                    // UpdateFullName.
                    next.Init();
                    Assert.Throws<EntryPointNotFoundException>(() => next.EnableHeartbeat());
                }

                // The aborted update leaves the downloaded package in place, and no package
                // manager log was written.
                Assert.True(File.Exists(update));
                Assert.False(File.Exists(Path.Combine(standIns, "packagemanager.log")));
            }
            finally
            {
                // Cleared so later tests in the process do not see the folder setting.
                Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", null);
            }
        }
    }
}
