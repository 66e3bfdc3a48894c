using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Bat1.Config;
using Bat1.Definition;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models;
using Syvilin.Bat1.Models.Statistics;
using Xunit;
using File = System.IO.File;
using ScaleFile = Syvilin.Bat1.Library.Device.Models.Files.File;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 scale through Bat1Wrapper, on the simulated scale whose memory file the
    /// environment variable names; the variable is process-wide, so these tests share a collection.
    /// </summary>
    [Collection("BAT1 simulated scale")]
    public sealed class Bat1WrapperTests : IDisposable
    {
        /// <summary>
        /// Read by the simulated scale to find its memory file; every Bat1Wrapper built while it is
        /// set works on that file.
        /// </summary>
        private const string ScaleVariable = "BAT1_SIMULATED_SCALE";

        private static readonly DateTime Start = new DateTime(2024, 5, 6, 8, 0, 0);

        private readonly string folder;
        private readonly string memoryFile;

        public Bat1WrapperTests()
        {
            // A fresh folder per test instance, so no test sees another's scale memory, dumps or
            // logo pictures.
            folder = Path.Combine(Path.GetTempPath(), "bat1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            memoryFile = Path.Combine(folder, "scale.json");
            // Set before any wrapper is created. The file is not created here and need not exist
            // yet.
            Environment.SetEnvironmentVariable(ScaleVariable, memoryFile);
        }

        public void Dispose()
        {
            // Cleared before the folder goes, so nothing later in the process points at a deleted
            // file.
            Environment.SetEnvironmentVariable(ScaleVariable, null);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WrittenConfigurationIsReadBack()
        {
            // Reading back through a second wrapper makes the checks depend on what SaveDevice
            // stored, not on the first wrapper's state.
            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.LoadConfig());
                ScaleConfig config = bat1.ReadGlobalConfig();
                config.FileList.Add(new ScaleFile("HOUSE 1", "EAST", new FileConfig(config)));
                // 1100 differs from the global 1200 set below, so the read-back tells the file's
                // own sorting from the global one.
                config.FileList.List[0].FileConfig.WeighingConfig.WeightSorting.LowLimit = 1100;
                // Index 0 is the file just added; the read-back expects it to be the only file.
                config.ActiveFileIndex = 0;
                var group = new FileGroup("ALL HOUSES");
                group.AddFile(0);
                config.FileGroupList.Add(group);
                config.Sounds.VolumeSaving = 5;
                config.Display.Backlight.Intensity = 3;
                config.WeighingConfig.Saving.Filter = 1.5;
                config.WeighingConfig.WeightSorting.LowLimit = 1200;
                // SMALL gets no limits; the read-back checks the category order and only BIG's
                // 1500 and 3000.
                config.WeighingConfig.WeightSorting.Categories.Add(new WeighingCategory { Name = "SMALL" });
                config.WeighingConfig.WeightSorting.Categories.Add(new WeighingCategory { Name = "BIG", LowLimit = 1500, HighLimit = 3000 });
                config.WeighingConfig.WeightSorting.FleshingScores.Add("1");
                // Scores are text; "2.5" must come back as the same string.
                config.WeighingConfig.WeightSorting.FleshingScores.Add("2.5");

                bat1.WriteConfig(config);
                // Order matters: the config is handed to the wrapper before SaveDevice stores it.
                Assert.True(bat1.SaveDevice());
            }

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.LoadConfig());
                ScaleConfig config = bat1.ReadGlobalConfig();

                ScaleFile file = Assert.Single(config.FileList.List);
                Assert.Equal("HOUSE 1", file.Name);
                Assert.Equal("EAST", file.Note);
                Assert.Equal(1100, file.FileConfig.WeighingConfig.WeightSorting.LowLimit);
                Assert.Equal(0, config.ActiveFileIndex);
                FileGroup readGroup = Assert.Single(config.FileGroupList.List);
                Assert.Equal("ALL HOUSES", readGroup.Name);
                Assert.Equal(new[] { 0 }, readGroup.FileIndexList);
                Assert.Equal(5, config.Sounds.VolumeSaving);
                Assert.Equal(3, config.Display.Backlight.Intensity);
                Assert.Equal(1.5, config.WeighingConfig.Saving.Filter);
                Assert.Equal(1200, config.WeighingConfig.WeightSorting.LowLimit);
                WeighingCategory[] categories = config.WeighingConfig.WeightSorting.Categories.ToArray();
                Assert.Equal(new[] { "SMALL", "BIG" }, categories.Select(c => c.Name));
                Assert.Equal(1500, categories[1].LowLimit);
                Assert.Equal(3000, categories[1].HighLimit);
                Assert.Equal(new[] { "1", "2.5" }, config.WeighingConfig.WeightSorting.FleshingScores);
            }
        }

        [Fact]
        public void ReadAllLoadsTheFilesAndTheirSamplesInTheScaleUnits()
        {
            // Samples are given out of order; the read-back expects 1200, 1300, 1500, which is
            // both time and weight order, and each flag stays with its weight.
            PutFileOnScale("HOUSE 1",
                (1500, FilterFlag.Female, Start.AddMinutes(2)),
                (1200, FilterFlag.Male, Start),
                (1300, FilterFlag.Male, Start.AddMinutes(1)));

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.ReadAll(out ScaleConfig config, out List<WeighingData> weighings));

                // Weights stored as thousandths of a kilogram read back in grams, so 1200 stays
                // 1200.
                Assert.Equal(WeightUnits.Gram, config.Units.Units);
                WeighingData weighing = Assert.Single(weighings);
                Assert.Equal("HOUSE 1", weighing.File.Name);
                List<Sample> samples = ReadSamples(weighing.SampleList);
                Assert.Equal(new[] { 1200f, 1300f, 1500f }, samples.Select(s => s.Weight));
                Assert.Equal(new[] { FilterFlag.Male, FilterFlag.Male, FilterFlag.Female }, samples.Select(s => s.FlagItem.Index).ToArray());
                // Start is the earliest time although its sample was passed second.
                Assert.Equal(Start, weighing.SampleList.MinDateTime);
            }
        }

        [Fact]
        public void ClearAllFilesKeepsTheFilesWithoutSamples()
        {
            PutFileOnScale("HOUSE 1", (1200, FilterFlag.None, Start));

            using (var bat1 = new Bat1Wrapper())
            {
                // Cleared in one wrapper and read in another, so the empty file must come from the
                // memory file.
                Assert.True(bat1.ClearAllFiles());
            }

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.ReadAll(out _, out List<WeighingData> weighings));
                WeighingData weighing = Assert.Single(weighings);
                Assert.Equal("HOUSE 1", weighing.File.Name);
                Assert.Equal(0, weighing.SampleList.Count);
            }
        }

        [Fact]
        public void ScaleKeepsTheNameSetOnIt()
        {
            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.SetScaleName("HALL 2"));
            }

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.Equal("HALL 2", bat1.ReadScaleName());
            }
        }

        [Fact]
        public void SetDateTimePutsTheComputersTimeOnTheScale()
        {
            using (var bat1 = new Bat1Wrapper())
            {
                // Three days off first, so the check below fails unless SetDateTime really moved
                // the scale clock.
                Assert.True(bat1.CommunicationLayer.SetTime(DateTime.Now.AddDays(-3)));

                Assert.True(bat1.SetDateTime());

                Assert.True(bat1.GetDateTime(out DateTime scaleTime));
                // One minute either way covers the time between setting and reading.
                Assert.InRange(scaleTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void EepromDumpHoldsWhatWasWrittenToTheScaleMemory()
        {
            string image = Path.Combine(folder, "image.hcp");
            string dump = Path.Combine(folder, "dump.hcp");
            using (var bat1 = new Bat1Wrapper())
            {
                // Fills the whole EEPROM. i * 7 is truncated to a byte (i = 37 gives 259, stored
                // as 3). Each byte differs from every byte fewer than 256 places away, so a
                // shifted or cut dump fails the comparison.
                byte[] memory = Enumerable.Range(0, bat1.CommunicationLayer.GetEepromSize()).Select(i => (byte)(i * 7)).ToArray();
                File.WriteAllBytes(image, memory);

                Assert.True(bat1.WriteEeprom(image));
                Assert.True(bat1.ReadEeprom(dump));

                Assert.Equal(memory, File.ReadAllBytes(dump));
            }
        }

        [Fact]
        public void WriteEepromFromAMissingFileFails()
        {
            using (var bat1 = new Bat1Wrapper())
            {
                // A missing image makes WriteEeprom return false rather than throw.
                Assert.False(bat1.WriteEeprom(Path.Combine(folder, "missing.hcp")));
            }
        }

        [Fact]
        public void UploadedLogoLandsInTheScaleLogoArea()
        {
            string picture = Path.Combine(folder, "logo.png");
            // 240 by 160 is the size ConvertImage accepts; the swapped 160 by 240 is refused
            // below.
            using (var bitmap = new Bitmap(240, 160))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // A new Bitmap is transparent black. Clearing to white leaves only the two set
                    // pixels different, which the count of nonzero bytes relies on.
                    graphics.Clear(Color.White);
                }

                bitmap.SetPixel(0, 0, Color.Black);
                bitmap.SetPixel(1, 13, Color.FromArgb(64, 64, 64));
                bitmap.Save(picture, ImageFormat.Png);
            }

            Assert.True(Logo.ConvertImage(picture, out byte[] logo));
            // Black sets both planes, a dark gray only the second; pixel (1, 13) is row 1, bit 5.
            Assert.Equal(0x01, logo[0]);
            // 4800 = 240 × 160 / 8 bytes, the start of the second plane.
            Assert.Equal(0x01, logo[4800]);
            Assert.Equal(0x00, logo[240 + 1]);
            Assert.Equal(0x20, logo[4800 + 240 + 1]);
            // Exactly three bytes are nonzero: two for black, one for the gray; white sets
            // nothing.
            Assert.Equal(logo.Length, logo.Count(b => b == 0) + 3);

            string dump = Path.Combine(folder, "dump.hcp");
            int logoAddress;
            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.UploadLogo(logo));
                Assert.True(bat1.ReadEeprom(dump));
                logoAddress = bat1.CommunicationLayer.GetLogoAddress();
            }

            // The logo must sit at the scale's logo address, byte for byte.
            Assert.Equal(logo, File.ReadAllBytes(dump).Skip(logoAddress).Take(logo.Length));
        }

        [Fact]
        public void LogoOfAnotherSizeIsRefused()
        {
            string picture = Path.Combine(folder, "logo.png");
            using (var bitmap = new Bitmap(160, 240))
            {
                bitmap.Save(picture, ImageFormat.Png);
            }

            Assert.False(Logo.ConvertImage(picture, out byte[] logo));
            // On refusal the output is null, not an empty array.
            Assert.Null(logo);
        }

        [Fact]
        public void SetDefaultConfigurationLeavesTheFactoryProfileWithOneFile()
        {
            // A file goes on the scale first, so the reset can be seen replacing it with FILE000.
            PutFileOnScale("HOUSE 1", (1200, FilterFlag.None, Start));

            using (var bat1 = new Bat1Wrapper())
            {
                // No result is checked here; the next wrapper checks what SetDefaultConfiguration
                // left in memory.
                bat1.SetDefaultConfiguration();
            }

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.LoadConfig());
                ScaleConfig config = bat1.ReadGlobalConfig();
                Assert.Equal("FILE000", Assert.Single(config.FileList.List).Name);
                Assert.Equal("SCALE 1", config.ScaleName);
                Assert.Equal(Country.Germany, config.Country);
                Assert.Equal(2000, config.WeighingConfig.WeightSorting.HighLimit);
            }
        }

        [Fact]
        public void Version7ScaleKeepsNoSortingCategories()
        {
            // Written before the wrapper opens the memory file; it holds only the two versions.
            File.WriteAllText(memoryFile, "{ \"FirmwareVersion\": \"7.3.0\", \"HardwareVersion\": \"1.0\" }");

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.Equal(7, bat1.FirmwareVersion.Major);
                Assert.True(bat1.IsSupported());
                Assert.True(bat1.LoadConfig());
                ScaleConfig config = bat1.ReadGlobalConfig();
                // A category beyond the default. The read-back shows that a version 7 scale keeps
                // only the default one.
                config.WeighingConfig.WeightSorting.Categories.Add(new WeighingCategory { Name = "BIG", LowLimit = 1500, HighLimit = 3000 });
                bat1.WriteConfig(config);
                Assert.True(bat1.SaveDevice());
            }

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.LoadConfig());
                ICollection<WeighingCategory> categories = bat1.ReadGlobalConfig().WeighingConfig.WeightSorting.Categories;
                Assert.Equal(new[] { WeightSortingConfig.DefaultCategoryName }, categories.Select(c => c.Name));
            }
        }

        [Fact]
        public void FirmwareNewerThan8_0IsNotSupported()
        {
            // 8.1 is past 8.0, so IsSupported returns false.
            File.WriteAllText(memoryFile, "{ \"FirmwareVersion\": \"8.1.0\", \"HardwareVersion\": \"1.0\" }");

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.False(bat1.IsSupported());
            }
        }

        [Fact]
        public void WithoutScaleTheWrapperReportsNotConnected()
        {
            // No memory file is named, so the wrapper finds no scale. The folder still exists for
            // the dump path.
            Environment.SetEnvironmentVariable(ScaleVariable, null);
            string dump = Path.Combine(folder, "dump.hcp");

            using (var bat1 = new Bat1Wrapper())
            {
                Assert.False(bat1.Check());
                Assert.False(bat1.ReadAll(out _, out _));
                Assert.False(bat1.ReadEeprom(dump));
            }

            // A failed ReadEeprom leaves no dump file behind.
            Assert.False(File.Exists(dump));
        }

        /// <summary>
        /// Writes one file of samples to the scale the way the diagnostics tool does; weights are
        /// in thousandths of a kilogram.
        /// </summary>
        private static void PutFileOnScale(string name, params (int Weight, FilterFlag Flag, DateTime Time)[] samples)
        {
            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.LoadDevice());
                IBat1RwAction scale = bat1.CommunicationLayer;
                // FileCreate returns the index by which the other calls address the file.
                int file = scale.FileCreate();
                scale.SetFileName(file, name);
                scale.SetCurrentFile(file);
                // Room for all samples is allocated before they are set by index.
                scale.FileAllocSamples(file, samples.Length);
                for (int i = 0; i < samples.Length; i++)
                {
                    scale.SetSampleTimestamp(file, i, samples[i].Time);
                    scale.SetSampleWeight(file, i, samples[i].Weight);
                    scale.SetSampleFlag(file, i, new FlagItem(samples[i].Flag).Tansform());
                }

                // Later wrappers read the memory file, so this save must succeed before the test
                // goes on.
                Assert.True(bat1.SaveDevice());
            }
        }

        private static List<Sample> ReadSamples(SampleList sampleList)
        {
            var samples = new List<Sample>();
            // First rewinds the list. Read returns false after the last sample, so an empty list
            // gives an empty result.
            sampleList.First();
            while (sampleList.Read())
            {
                samples.Add(sampleList.Sample);
            }

            return samples;
        }
    }
}
