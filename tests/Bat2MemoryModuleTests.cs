using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Bat2.Module.Builders;
using Bat2.Module.Connection;
using Bat2.Module.Model;
using Bat2.Module.Model.Enums;
using DynamicData;
using SpanDex;
using Syvilin.Bat.Drop.Core;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models;
using Syvilin.Bat.Drop.Repository;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;
using Syvilin.Bat.Drop.ViewModels.Home;
using Syvilin.Bat.Drop.ViewModels.Template;
using Xunit;
using SendingFrequency = Syvilin.Bat.Drop.Models.Enums.SendingFrequency;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT2 program's (024) jobs on the memory module, on the simulated module of the FTDI stand-in (an image
    /// file named by BAT2_SIMULATED_MODULE): 018's FlashManager and 024's mappings called as DownloadViewModel,
    /// TemplatesViewModel and DownloadConfigurationViewModel call them (those view models show WPF dialogs).
    /// </summary>
    public class Bat2MemoryModuleTests : IDisposable
    {
        /// <summary>
        /// The app's data folder on this machine, emptied before and after each test so nothing
        /// stored there carries over.
        /// </summary>
        private static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DataHelper.CompanyName, DataHelper.AppName);

        private readonly string scratch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        private string ModuleImage => Path.Combine(scratch, "module.bin");

        public Bat2MemoryModuleTests()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }

            Directory.CreateDirectory(scratch);
            // Set before any FlashManager opens the module; the image file lives in scratch and
            // starts absent.
            Environment.SetEnvironmentVariable("BAT2_SIMULATED_MODULE", ModuleImage);
        }

        public void Dispose()
        {
            // Cleared before the scratch folder goes, so nothing later points at a deleted image.
            Environment.SetEnvironmentVariable("BAT2_SIMULATED_MODULE", null);
            Directory.Delete(scratch, true);
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }

        /// <summary>
        /// One day of the module's archive (018's Archive layout, big endian) with its logger samples.
        /// </summary>
        private static byte[] Day(ushort dayNumber, DateTime date, ushort[] weights, ushort lastAverage, ushort target, params (byte Flag, ushort Value)[] samples)
        {
            // Sized to one archive record; Download copies the days at this same stride.
            var writer = new SpanWriter(ArchiveDailyInfo.Size());
            writer.WriteUInt16BigEndian(dayNumber);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteByte((byte)date.Day);
            writer.WriteByte((byte)date.Month);
            writer.WriteUInt16BigEndian((ushort)date.Year);
            // Females get the weights, males none. Day 5's sums are 4600 and 5,340,000 over 4
            // weights, giving an average of 1150. Sigma is √(50000 / 3) ≈ 129, which needs n − 1
            // as the divisor (n gives 112).
            foreach (var gender in new[] { weights, new ushort[0] })
            {
                WriteFloat(ref writer, gender.Sum(w => (float)w));
                WriteFloat(ref writer, gender.Sum(w => (float)w * w));
                writer.WriteUInt16BigEndian((ushort)gender.Length);
            }
            foreach (var gender in new[] { weights, new ushort[0] })
            {
                // Histogram center 1200 and step 100, then 39 slot counts.
                writer.WriteInt32BigEndian(1200);
                writer.WriteInt32BigEndian(100);
                for (var slot = 0; slot < 39; slot++)
                {
                    // The slot is (w + 750) / 100: 1000 falls in 17 and 1200 in 19, the middle of
                    // 39. Weights of 3150 and up fall in no slot.
                    writer.WriteUInt16BigEndian((ushort)gender.Count(w => (w - 1200 + 1950) / 100 == slot));
                }
            }
            // Day 5 expects a Gain of 150: its average of 1150 less this 1000.
            writer.WriteUInt16BigEndian(lastAverage);
            writer.WriteUInt16BigEndian(0);
            writer.WriteUInt16BigEndian(target);
            writer.WriteUInt16BigEndian(0);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteByte(0);
            foreach (var sample in samples)
            {
                writer.WriteByte(sample.Flag);
                writer.WriteUInt16BigEndian(sample.Value);
            }
            writer.WriteByte(0x7F);
            return writer.ToArray();
        }

        /// <summary>
        /// The float's bits go out big endian like every other field, whatever the machine's byte
        /// order.
        /// </summary>
        private static void WriteFloat(ref SpanWriter writer, float value) =>
            writer.WriteUInt32BigEndian(BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));

        private static Bat2ConfigurationViewModel Import()
        {
            // DownloadConfigurationViewModel.DownloadMemoryModuleConfigurationAsync.
            using (var flashManager = new FlashManager())
            {
                Assert.True(flashManager.IsModulePresent());
                var section = flashManager.ReadConfigSection();
                return section.Config.MapTo(section.Flocks);
            }
        }

        /// <summary>
        /// Writes a module image (a config from 018's builder, days 5 to 7 of the archive) through FlashManager's raw
        /// write path, then reads it as DownloadViewModel.DownloadMemoryModuleScaleDataAsync and ReadScaleData do.
        /// </summary>
        private Bat2Scale Download(bool includeSamples)
        {
            var builder = ConfigBuilder.Create16x();
            builder.SetHwVersion(HwVersion.Modbus);
            builder.SetUniformityRange(10);
            builder.SetFlock(f => f.SetName("Ross"), 0);
            // Sized for a v16x section to match Create16x.
            var configWriter = new SpanWriter(ConfigSection.Size((ushort)ConfigVersion.v16x));
            ConfigSection.Write(builder.Get(), ref configWriter);
            // The whole flash is 0xFF, the erased state, except where the config and days are
            // copied in.
            var image = Enumerable.Repeat((byte)0xFF, AtFlash.FlashSize).ToArray();
            configWriter.ToArray().CopyTo(image, 0);
            var days = new[]
            {
                Day(5, new DateTime(2024, 3, 5), new ushort[] { 1000, 1100, 1200, 1300 }, 1000, 1120,
                    (0xF7, 6), (10 << 2, 1000), (11 << 2, 1100), (12 << 2, 1200), (13 << 2, 1300)),
                Day(6, new DateTime(2024, 3, 6), new ushort[0], 1150, 1190),
                Day(7, new DateTime(2024, 3, 7), new ushort[] { 1200, 1400 }, 1150, 1260,
                    (0xF7, 7), (1 << 2, 1200), (2 << 2, 1400)),
            };
            for (var i = 0; i < days.Length; i++)
            {
                // Days 5, 6 and 7 lie back to back, one record apart.
                days[i].CopyTo(image, 4096 + i * ArchiveDailyInfo.Size());
            }
            var source = Path.Combine(scratch, "source.bin");
            File.WriteAllBytes(source, image);
            using (var flashManager = new FlashManager())
            {
                // The module starts erased; the whole image goes in through the raw write path.
                Assert.True(flashManager.IsModulePresent());
                flashManager.WriteFileToFlash(source);
            }
            // The module image must equal the source before anything is read from it.
            Assert.Equal(image, File.ReadAllBytes(ModuleImage));

            // DownloadViewModel.DownloadMemoryModuleScaleDataAsync and ReadScaleData.
            Bat2Scale scale;
            // A thread-safe bag and the wait for 100 at the end keep the test from depending on
            // which thread raises ProgressChanged, or when.
            var progress = new ConcurrentBag<double>();
            using (var flashManager = new FlashManager())
            {
                Assert.True(flashManager.IsModulePresent());
                flashManager.ProgressChanged += (sender, e) => progress.Add(e.Progress);
                using (var cancel = new CancellationTokenSource())
                {
                    // Cancelled before the read starts, so ReadFlash returns null; a new
                    // FlashManager does the real read.
                    cancel.Cancel();
                    Assert.Null(flashManager.ReadFlash(cancel.Token));
                }
            }
            using (var flashManager = new FlashManager())
            {
                Assert.True(flashManager.IsModulePresent());
                flashManager.ProgressChanged += (sender, e) => progress.Add(e.Progress);
                if (includeSamples)
                {
                    var flash = flashManager.ReadFlash(CancellationToken.None);
                    // Day 6 has no weighings and is dropped. MaleStatistic can be null, and
                    // null?.Count > 0 is false.
                    scale = new Bat2Scale(flash.ConfigSection.Config, flash.ConfigSection.Flocks,
                        flash.GetArchiveDailyInfos().MapTo(flash.ConfigSection).Where(x => x.FemaleStatistic.Count > 0 || x.MaleStatistic?.Count > 0).OrderByDescending(o => o.TimeStamp));
                }
                else
                {
                    // Statistics only, so the days come back without samples.
                    var collection = flashManager.ReadStatistics(CancellationToken.None);
                    var configSection = flashManager.ReadConfigSection();
                    scale = new Bat2Scale(configSection.Config, configSection.Flocks,
                        collection.MapTo(configSection).Where(x => x.FemaleStatistic.Count > 0 || x.MaleStatistic?.Count > 0).OrderByDescending(o => o.TimeStamp));
                }
            }
            Assert.True(SpinWait.SpinUntil(() => progress.Contains(100), 5000));
            return scale;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DownloadFromTheModuleGivesTheDaysWithWeighings(bool includeSamples)
        {
            var scale = Download(includeSamples);

            // Newest first, with day 6 missing.
            Assert.Equal(new[] { 7, 5 }, scale.Data.Select(s => (int)s.DayNumber));
            var day5 = scale.Data.Last();
            Assert.Equal(new DateTime(2024, 3, 5), day5.TimeStamp.Date);
            Assert.Null(day5.MaleStatistic);
            Assert.Equal(4, day5.FemaleStatistic.Count);
            Assert.Equal(1150, day5.FemaleStatistic.Average);
            Assert.Equal(150, day5.FemaleStatistic.Gain);
            Assert.Equal(1120, day5.FemaleStatistic.Target);
            Assert.Equal(129, day5.FemaleStatistic.Sigma);
            Assert.Equal(1200, day5.FemaleStatistic.Histogram.Center);
            Assert.Equal(4, day5.FemaleStatistic.Histogram.Slots.Sum(s => s));
            Assert.Equal(includeSamples ? new[] { 1000.0, 1100, 1200, 1300 } : new double[0],
                day5.FemaleStatistic.Samples.Select(s => s.Weight));
            if (includeSamples)
            {
                Assert.Equal(new DateTime(2024, 3, 5, 6, 13, 0), day5.FemaleStatistic.Samples.Last().DateTime);
            }
            // Day 7's average is (1200 + 1400) / 2.
            Assert.Equal(1300, scale.Data.First().FemaleStatistic.Average);
        }

        [Fact]
        public void ConfigurationUploadedToTheModuleIsReadBack()
        {
            // TemplatesViewModel.UploadConfigurationToMemoryModuleAsync writes the template's section; the import
            // (DownloadConfigurationViewModel) reads it back.
            var builder = ConfigBuilder.Create16x();
            builder.SetHwVersion(HwVersion.Gsm);
            builder.SetUniformityRange(12);
            // Flock slot 1, which the read-back indexes.
            builder.SetFlock(f => f.SetName("Ross"), 1);
            using (var flashManager = new FlashManager())
            {
                Assert.True(flashManager.IsModulePresent());
                Assert.True(flashManager.WriteConfigSection(builder));
            }

            // A new FlashManager, so the values come from the module image.
            using (var flashManager = new FlashManager())
            {
                var section = flashManager.ReadConfigSection();
                Assert.Equal(HwVersion.Gsm, section.Config.HwVersion);
                Assert.Equal(12, section.Config.UniformityRange);
                Assert.Equal("Ross", section.Flocks[1].Header.Name);
            }
        }
    }
}
