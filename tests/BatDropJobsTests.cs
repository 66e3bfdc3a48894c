using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Bat2.Module.Model.Enums;
using Bat2Connect.Usb;
using ClosedXML.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Splat;
using Syvilin.Bat.Drop.Core;
using Syvilin.Bat.Drop.Export;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2;
using Syvilin.Bat.Drop.ViewModels.Home;
using Syvilin.Bat.Drop.ViewModels.Home.Download;
using Syvilin.Bat.Drop.ViewModels.Settings;
using Syvilin.Bat.Drop.ViewModels.Template;
using Syvilin.Bat.Drop.ViewModels.Template.Download;
using Xunit;
using Connect = Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

namespace Syvilin.Tests
{
    /// <summary>
    /// Jobs of the BAT2 program (024) through its own classes, in the order its view models call them. The view models
    /// show dialogs through WPF and the scale and template configurations hold ToggleSwitch commands, neither of which
    /// loads under Mono, so the steps that need them are left to the program. The DataContext is registered in Splat's
    /// locator as AppBootstrapper does; all share the data folder (%ProgramData%\Syvilin\BatDrop), emptied per test.
    /// </summary>
    public class BatDropJobsTests : IDisposable
    {
        private const string Serial = "X0000000000000000007";
        private const string RecordsHeader = "Date,Average,Uniformity,Gain,Cv,Sigma,Count,Day,Target";
        private const string EventsHeader = "Date,Weight,Flag,Platform,Sex";

        private static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DataHelper.CompanyName, DataHelper.AppName);

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own scratch folder.
        /// </summary>
        private readonly string scratch = Path.Combine(Path.GetTempPath(), "batdrop-" + Guid.NewGuid().ToString("N"));
        private DataContext context;

        public BatDropJobsTests()
        {
            // The data folder is machine-wide and outlives a run. Deleting it first keeps scales,
            // templates and settings from earlier runs out of this test.
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }

            Directory.CreateDirectory(scratch);
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(scratch, true);
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }

        /// <summary>
        /// One start of the program's repository, registered as AppBootstrapper.RegisterParts registers it.
        /// </summary>
        private DataContext Start()
        {
            // Stops first so the previous context is unregistered and disposed before a new one
            // opens the same folder. At most one DataContext is registered at a time.
            Stop();
            context = new DataContext();
            Locator.CurrentMutable.RegisterConstant(context);
            return context;
        }

        private void Stop()
        {
            if (context != null)
            {
                // Unregistered before disposal, so the locator never hands out a disposed context.
                Locator.CurrentMutable.UnregisterCurrent(typeof(DataContext));
                context.Dispose();
                context = null;
            }
        }

        /// <summary>
        /// Reaches private static or instance members; pass null as the target for a static one. A
        /// wrong name makes GetMethod return null, and the call then throws NullReferenceException.
        /// </summary>
        private static object Call(Type type, string method, object target, params object[] args) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, args);

        [Fact]
        public void Bat2ConnectExportFolderBecomesTheStatisticsOfAStoredScale()
        {
            var export = Directory.CreateDirectory(Path.Combine(scratch, "EXPORT-1709272800-" + Serial));
            File.WriteAllLines(Path.Combine(export.FullName, "Records-2024_1_1_x_06_00_00.csv"),
                new[] { RecordsHeader, "2024-01-02 00:00:00,40,90,0,10,4,100,1,42" });
            File.WriteAllLines(Path.Combine(export.FullName, "Records-2024_3_1_x_06_00_00.csv"), new[]
            {
                RecordsHeader,
                "2024-03-02 00:00:00,1234.9,87.5,50,8.2,101.3,150,1,1200",
                "2024-03-03 00:00:00,1290,85,56,8.0,104,148,2,1260",
            });
            File.WriteAllLines(Path.Combine(export.FullName, "Events-2024_3_1_x_06_00_00.csv"), new[]
            {
                EventsHeader,
                "2024-03-02 06:10:00,1210,0,0,0",
                "2024-03-02 06:20:00,1260,0,0,0",
                "2024-03-03 07:00:00,1300,0,0,0",
            });
            Start();

            // ManualSelectBat2ConnectAsync: the picked folder; AddBat2ConnectStepSelectFlockAsync: its flocks, newest
            // preselected, the folder's info cleared; CreateNewBat2ConnectScaleRoutineAsync: the flock's days.
            // (HomeViewModel is not built: its constructor loads the stored scales onto the WPF dispatcher.)
            var download = new DownloadViewModel((HomeViewModel)FormatterServices.GetUninitializedObject(typeof(HomeViewModel)));
            Assert.True(UsbReader.TryGetBat2ConnectInfo(export, out var info));
            download.SelectedBat2ConnectInfo = info;
            var flocks = UsbReader.GetBat2ConnectFlocksInfo(download.SelectedBat2ConnectInfo, CancellationToken.None);
            // Cleared after the flocks were read from it, as AddBat2ConnectStepSelectFlockAsync
            // clears it.
            download.SelectedBat2ConnectInfo = null;
            // Flocks are ordered newest first by InitialTimeStamp, so the March flock is the pick,
            // and its Events file supplies the samples.
            download.SelectedBat2ConnectStatisticInfo = flocks.OrderByDescending(o => o.InitialTimeStamp).First();
            // LoadBat2ConnectStatistics is private, so it is reached through Call. It reads only
            // the chosen flock's folder, so the January records file never reaches the stored
            // days.
            var stats = (System.Collections.Generic.List<DailyStatistic>)Call(typeof(DownloadViewModel), "LoadBat2ConnectStatistics",
                download, download.SelectedBat2ConnectStatisticInfo.FullPath, CancellationToken.None);
            var scale = new Bat2DeviceViewModel { DownloadTimeStamp = DateTimeOffset.Now, WeighingStatus = WeighingStatus.Idle };
            // The view model holds the statistics newest first, while the device is given them
            // oldest first. The day-number assertion checks the stored order.
            foreach (var stat in stats.OrderByDescending(o => o.TimeStamp))
            {
                scale.Statistics.Add(stat);
            }

            // HomeViewModel.UpdateScales stores the scales; a second start reads them back.
            var device = new Device { DownloadTimeStamp = scale.DownloadTimeStamp, WeighingStatus = scale.WeighingStatus };
            device.Configuration = new Configuration { Name = info.SerialNumber, IdentificationNumber = info.SerialNumber, Type = HardwareVersion.Bat2Connect };
            foreach (var stat in scale.Statistics.OrderBy(o => o.TimeStamp))
            {
                device.Statistics.Add(stat);
            }

            context.Devices.Save(new[] { device });
            // Start disposes the first context and opens a new one on the same folder, so these
            // assertions see what was written to disk.
            var stored = Start().Devices.Load().Single();

            Assert.Equal(HardwareVersion.Bat2Connect, stored.Configuration.Type);
            Assert.Equal(new ushort[] { 1, 2 }, stored.Statistics.Select(s => s.DayNumber));
            var day1 = stored.Statistics.First();
            Assert.Equal(new DateTime(2024, 3, 2), day1.TimeStamp.Date);
            Assert.Null(day1.MaleStatistic);
            // Worked values from the March 2 row: 1234.9 is cast to 1234 and 101.3 to 101, while
            // uniformity 87.5 is expected as 88. The whole day goes into the female statistic.
            Assert.Equal(new[] { 150, 1234, 50, 1200, 101, 88 },
                new[] { day1.FemaleStatistic.Count, (int)day1.FemaleStatistic.Average, (int)day1.FemaleStatistic.Gain,
                    (int)day1.FemaleStatistic.Target, (int)day1.FemaleStatistic.Sigma, day1.FemaleStatistic.Uniformity });
            // Both March 2 events fall on day 1 and the March 3 event falls on day 2, so the day 1
            // histogram holds 2 samples.
            Assert.Equal(new[] { 1210.0, 1260.0 }, day1.FemaleStatistic.Samples.Select(s => s.Weight));
            Assert.Equal(2, day1.FemaleStatistic.Histogram.Slots.Sum(s => s));
            Assert.Equal(new DateTime(2024, 3, 3, 7, 0, 0), stored.Statistics.Last().FemaleStatistic.Samples.Single().DateTime);
        }

        [Fact]
        public void StatisticsAreExportedAsCsvZipAndExcelInTheDisplayUnit()
        {
            Start();
            // Building the view model stores the default settings when none are stored yet.
            var settings = new GeneralSettingsViewModel();
            var scale = new Bat2DeviceViewModel();
            var day1 = new DailyStatistic
            {
                DayNumber = 1, TimeStamp = new DateTimeOffset(2024, 3, 2, 0, 0, 0, TimeSpan.Zero),
                FemaleStatistic = new Stat { Count = 150, Average = 1234, Gain = 50, Target = 1200, Sigma = 101, Cv = 8.2f, Uniformity = 88 },
            };
            day1.FemaleStatistic.Histogram = new Histogram { Center = 1240, Step = 40 };
            day1.FemaleStatistic.Histogram.Slots.Add(2);
            day1.FemaleStatistic.Samples.Add(new WeightRecord { DateTime = new DateTime(2024, 3, 2, 6, 10, 0), Weight = 1210 });
            var day2 = new DailyStatistic
            {
                DayNumber = 2, TimeStamp = new DateTimeOffset(2024, 3, 3, 0, 0, 0, TimeSpan.Zero),
                FemaleStatistic = new Stat { Count = 70, Average = 1100 },
                MaleStatistic = new Stat { Count = 75, Average = 1400 },
            };
            scale.Statistics.Add(day2);
            scale.Statistics.Add(day1);

            // ExportStatisticsDialogViewModel.ExportAsync: the chosen format and file.
            var zip = Path.Combine(scratch, "Hall 1.zip");
            Assert.True(new Exporter(ExportFormat.DataExport).Export(zip, scale));
            using (var archive = ZipFile.OpenRead(zip))
            {
                Assert.Equal(new[] { "histograms.csv", "samples.csv", "statistics.csv" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                string Read(string name) => new StreamReader(archive.GetEntry(name).Open()).ReadToEnd();
                var statistics = Read("statistics.csv").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("Date;Day;Sex;Count;Average [g];Gain [g];Target [g];SD [g];CV [%];Uniformity [%]", statistics[0]);
                // Day 2 was added first, yet day 1 is the first row, so rows follow the date. A
                // day with only a female statistic is written as one Mixed row. A day with both
                // statistics gives a Female row and a Male row.
                Assert.Equal(new[] { "2024-03-02T00:00:00;1;Mixed;150;1234;50;1200;101;8.2;88", "Female", "Male" },
                    statistics.Skip(1).Select((line, i) => i == 0 ? line : line.Split(';')[2]));
                Assert.StartsWith("Day;Sex;Center [g];Step [g];Slots", Read("histograms.csv"));
                Assert.Contains("1;Mixed;2024-03-02T06:10:00;1210", Read("samples.csv"));
            }

            // A scale without statistics writes nothing, and Export reports false.
            Assert.False(new Exporter(ExportFormat.DataExport).Export(Path.Combine(scratch, "empty.zip"), new Bat2DeviceViewModel()));

            var manager = Path.Combine(scratch, "Hall 1.xlsx");
            Assert.True(new Exporter(ExportFormat.Manager).Export(manager, scale));
            using (var workbook = new XLWorkbook(manager))
            {
                var sheet = workbook.Worksheets.Single();
                Assert.Equal("Average [g]", sheet.Cell(1, 5).GetString());
                Assert.Equal(1234, sheet.Cell(2, 5).GetDouble());
                // Row 2 is day 1, and rows 3 and 4 are the Female and Male rows of day 2.
                Assert.Equal("Male", sheet.Cell(4, 3).GetString());
            }

            // Pounds in the settings: the Excel weights are ounces.
            settings.DisplayUnits = Unit.Lb;
            var scientist = Path.Combine(scratch, "Hall 1 all.xlsx");
            // The exporter takes the unit from the stored settings, so the value set through the
            // view model applies with no save call.
            Assert.True(new Exporter(ExportFormat.DataScientist).Export(scientist, scale));
            using (var workbook = new XLWorkbook(scientist))
            {
                Assert.Equal(new[] { "Statistics", "Histograms", "Samples" }, workbook.Worksheets.Select(w => w.Name));
                Assert.Equal("Average [oz]", workbook.Worksheet(1).Cell(1, 5).GetString());
                // 1234 g / 28.3495 g per oz = 43.528, and the day 1 sample of 1210 g gives 42.681.
                Assert.Equal(43.528, workbook.Worksheet(1).Cell(2, 5).GetDouble(), 3);
                Assert.Equal(42.681, workbook.Worksheet(3).Cell(2, 4).GetDouble(), 3);
            }
        }

        [Fact]
        public void GeneralSettingsAreStoredWithDefaultsChangedAndReadBackOnTheNextStart()
        {
            Start();
            // A fresh data folder holds no settings until the view model is built.
            Assert.Null(SettingsManager.GetGeneralSettings());
            var first = new GeneralSettingsViewModel();
            Assert.Equal(Unit.Kg, SettingsManager.GetGeneralSettings().DisplayUnits);
            first.DisplayUnits = Unit.Lb;
            first.IncludeDataSamples = true;

            // No save call comes between the two starts, so the setters themselves stored the
            // changes.
            Start();
            var second = new GeneralSettingsViewModel();

            Assert.Equal(ApplicationLanguage.English, second.Language);
            Assert.Equal(Unit.Lb, second.DisplayUnits);
            Assert.True(second.IncludeDataSamples);
            // The memory-module download reads the whole flash (with the samples) when this is set.
            Assert.True((bool)Call(typeof(DownloadViewModel), "ReadRawSamples", null));
        }

        [Fact]
        public void HardwareTypesRoundTripAndCancelOfTheTypeDialogIsSeen()
        {
            foreach (var type in new[] { HardwareVersion.NoModule, HardwareVersion.Gsm, HardwareVersion.Modbus, HardwareVersion.MBridge, HardwareVersion.DacsLw1, HardwareVersion.DacsAcs6 })
            {
                // A template keeps its type as a key (MapDeviceType) that the type pickers map back, and the memory
                // module takes it as its own hardware version.
                Assert.Equal(type, Bat2TypeViewModel.MapTypeToHwVersion(type.MapDeviceType()));
                Assert.Equal(type, type.MapTo().MapFrom());
            }

            Assert.Equal(HardwareVersion.Bat2Connect, Bat2TypeViewModel.MapTypeToHwVersion(HardwareVersion.Bat2Connect.MapDeviceType()));

            // SelectHwTypeMessageBox: the dialog's type when TypeSelected fires; its callers treat NoModule (no type) as cancel.
            var dialog = new SelectHwTypeDialogViewModel { SelectedFirmware = ConfigVersion.v11x };
            var selected = 0;
            dialog.TypeSelected += (s, e) => selected++;
            dialog.SelectedType = Bat2TypeViewModel.DacsLw1Type;
            dialog.SelectTypeCommand.Execute().Subscribe();
            Assert.Equal(HardwareVersion.DacsLw1, Bat2TypeViewModel.MapTypeToHwVersion(dialog.SelectedType));
            dialog.CancelCommand.Execute().Subscribe();
            // Cancel raises TypeSelected as well, so a handler tells the two apart only by
            // NoModule.
            Assert.Equal(2, selected);
            Assert.Equal(HardwareVersion.NoModule, Bat2TypeViewModel.MapTypeToHwVersion(dialog.SelectedType));
        }

        [Fact]
        public void Bat2ConnectConfigurationSavedAsB2sIsImportedAsATemplate()
        {
            var configuration = new Connect.Configuration
            {
                Weighing = new Connect.Weighing { FlockName = "Broilers", StabilizationRange = 3.456, SaveUpon = SaveUpon.Weighing, InitialWeightMale = 42 },
                Scale = new Connect.Scale { ScaleName = "Barn 3", Country = Country.Czechia, UsePounds = true },
            };

            // TemplatesViewModel.SaveConnectConfigurationToFile writes the mapped configuration under "settings-<name>".
            var converter = (JsonConverter)Activator.CreateInstance(
                typeof(TemplatesViewModel).Assembly.GetType("Syvilin.Bat.Drop.ViewModels.Template.DoubleFormatConverter"), true);
            var file = Path.Combine(scratch, "settings-Barn 3.b2s");
            File.WriteAllText(file, JsonConvert.SerializeObject(configuration, Formatting.None, new StringEnumConverter(), converter));
            // 3.456 is written with two decimals, as 3.46, under StabilizationRange's JSON name.
            Assert.Contains("\"stabilisation_range_percentages\":3.46", File.ReadAllText(file));

            // DownloadConfigurationViewModel.CreateBat2ConnectConfigurationAsync reads it back into a template.
            Start();
            // Read back without the converter, so the template keeps the two-decimal value from
            // the file.
            var read = JsonConvert.DeserializeObject<Connect.Configuration>(File.ReadAllText(file));
            var template = new Connect.Template
            {
                Configuration = read,
                Name = (string)Call(typeof(DownloadConfigurationViewModel), "ParseConfigurationName", null, new FileInfo(file).Name),
                FirmwareVersion = Bat2ConnectVersion.None,
            };
            context.Bat2ConnectTemplates.Save(new[] { template });
            var stored = Start().Bat2ConnectTemplates.Load().Single();

            Assert.Equal("Barn 3", stored.Name);
            Assert.Equal("Broilers", stored.Configuration.Weighing.FlockName);
            Assert.Equal(3.46, stored.Configuration.Weighing.StabilizationRange);
            Assert.Equal(42, stored.Configuration.Weighing.InitialWeightMale);
            Assert.Equal(SaveUpon.Weighing, stored.Configuration.Weighing.SaveUpon);
            Assert.Equal(Country.Czechia, stored.Configuration.Scale.Country);
            Assert.True(stored.Configuration.Scale.UsePounds);
            // Wifi was never set, so the file carries none.
            Assert.Null(read.Wifi);
        }
    }
}
