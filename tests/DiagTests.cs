using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Bat1.Definition;
using Bat1.Config;
using Syvilin.Bat1.Diag;
using Syvilin.Bat1.DemoData;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models.Statistics;
using Xunit;
using Bat1Database = Syvilin.Bat1.Database.Database;
using Bat1Program = Syvilin.Bat1.Ui.Program;
using File = System.IO.File;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 diagnostics tool (008) on the simulated scale: each job is started by clicking its
    /// button on FormDiagMain; a file dialog is given a file and each message box is read and
    /// closed, as a user would. The tool reads the BAT1 program's appSettings, so it runs in an
    /// application domain of its own with its configuration file. Forms need a display: run under
    /// xvfb-run.
    /// </summary>
    [Collection("BAT1 simulated scale")]
    public sealed class DiagTests : IDisposable
    {
        /// <summary>
        /// Every test points the simulated scale at its own memory file. Environment variables are
        /// process-wide, so the tool's application domain sees the same value.
        /// </summary>
        private const string ScaleVariable = "BAT1_SIMULATED_SCALE";

        /// <summary>
        /// One application domain serves every test in the class. It is created on first use, and
        /// its statics, such as the program's database, stay there and out of this domain.
        /// </summary>
        private static readonly Lazy<DiagRunner> Runner = new Lazy<DiagRunner>(() =>
            BatUiStartTests.CreateInProgramDomain<DiagRunner>("Syvilin.Bat1.Diag.exe.config"));

        private readonly string folder;
        private readonly string memoryFile;

        public DiagTests()
        {
            // xUnit makes a new instance for each test, so each test gets a fresh folder and
            // memory file.
            folder = Path.Combine(Path.GetTempPath(), "bat1diag-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            memoryFile = Path.Combine(folder, "scale.json");
            // The memory file is not created here. Tests that expect the scale to be left alone
            // check that it still does not exist.
            Environment.SetEnvironmentVariable(ScaleVariable, memoryFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(ScaleVariable, null);
            // Removes the pictures, hardcopies and dumps the test wrote, along with the memory
            // file.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LogoIsUploadedIntoTheScaleLogoArea()
        {
            string picture = Path.Combine(folder, "logo.bmp");
            // 240x160 is the only size the tool accepts as a logo.
            using (var bitmap = new Bitmap(240, 160))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    // A black disc of diameter 80 centred at (120, 80), so the logo is not
                    // uniform.
                    graphics.FillEllipse(Brushes.Black, 80, 40, 80, 80);
                }

                bitmap.Save(picture, ImageFormat.Bmp);
            }

            Clicked clicked = Runner.Value.Click("buttonUploadLogo", picture);

            Assert.Empty(clicked.Messages);
            Assert.True(clicked.LogoAgainEnabled);
            // The expected bytes come from the same conversion the tool uses. They are compared
            // with the EEPROM from the logo address onwards.
            Assert.True(Logo.ConvertImage(picture, out byte[] logo));
            Assert.Equal(logo, ReadEeprom().Skip(OnScale(scale => scale.GetLogoAddress())).Take(logo.Length));
        }

        [Fact]
        public void LogoOfAnotherSizeIsRefusedBeforeTheScaleIsTouched()
        {
            string picture = Path.Combine(folder, "logo.bmp");
            // Same pixel count as a valid logo, but turned on its side, and it must still be
            // refused.
            using (var bitmap = new Bitmap(160, 240))
            {
                bitmap.Save(picture, ImageFormat.Bmp);
            }

            Clicked clicked = Runner.Value.Click("buttonUploadLogo", picture);

            Assert.Equal(new[] { "The image cannot be used as a logo. Choose a 240x160 bitmap." }, clicked.Messages);
            Assert.False(clicked.LogoAgainEnabled);
            // The refusal comes before any connection, so the simulated scale never writes its
            // file.
            Assert.False(File.Exists(memoryFile));
        }

        [Fact]
        public void DiagnosticsHardcopyIsWrittenIntoTheScaleMemory()
        {
            string hardcopy = Path.Combine(folder, "diagnostics.hcp");
            // The pattern fills the whole EEPROM. Its period of 251 is prime, so no power-of-two
            // shift of the data compares equal.
            byte[] memory = Enumerable.Range(0, OnScale(scale => scale.GetEepromSize())).Select(i => (byte) (i % 251)).ToArray();
            File.WriteAllBytes(hardcopy, memory);

            Clicked clicked = Runner.Value.Click("buttonWriteDiagnostics", hardcopy);

            Assert.Empty(clicked.Messages);
            Assert.Equal(memory, ReadEeprom());
        }

        [Fact]
        public void FormatLeavesTheScaleWithoutFilesAndGroups()
        {
            // Files and groups are created first so the format has something to remove.
            Assert.Empty(Runner.Value.Click("buttonManyFiles").Messages);

            Clicked clicked = Runner.Value.Click("buttonFormatFileSystem");

            Assert.Empty(clicked.Messages);
            Assert.Equal((0, 0), OnScale(scale => (scale.GetFilesCount(), scale.GetGroupsCount())));
        }

        /// <summary>
        /// Three houses of about 300 birds: the generator takes 90-120 % of the count and keeps
        /// about three quarters of that in its five bands (222 for exactly 300).
        /// </summary>
        [Fact]
        public void DemoDataIsThreeHousesAroundTheirAverages()
        {
            Clicked clicked = Runner.Value.Click("buttonWriteDemoData");

            Assert.Empty(clicked.Messages);
            List<(string Name, double[] Weights, FilterFlag[] Flags)> files = ReadFiles();
            Assert.Equal(new[] { "HOUSE 1", "HOUSE 2", "HOUSE 3" }, files.Select(file => file.Name));
            // 90-120 % of 300 is 270-360, and about three quarters of that gives roughly 200-264.
            Assert.All(files, file => Assert.InRange(file.Weights.Length, 200, 264));
            // Each house's average must be within 0.06 of its expected value.
            Assert.Equal(new[] { 1.23, 1.42, 1.26 }, files.Select(file => file.Weights.Average()), new ToleranceComparer(0.06));
            // With no sorting chosen, every sample carries FilterFlag.None.
            Assert.All(files, file => Assert.All(file.Flags, flag => Assert.Equal(FilterFlag.None, flag)));
            Assert.Equal(SortingMode.None, OnScale(scale => scale.GetWeightSortingMode()));
        }

        [Fact]
        public void ManyFilesAre45HousesIn10Groups()
        {
            Clicked clicked = Runner.Value.Click("buttonManyFiles");

            Assert.Empty(clicked.Messages);
            // Names are zero-padded to three digits, HOUSE 001 to HOUSE 045, in file order.
            Assert.Equal(Enumerable.Range(1, 45).Select(i => $"HOUSE {i:000}"), ReadFiles().Select(file => file.Name));
            // All groups are read over one connection as (name, file indices).
            var groups = OnScale(scale => Enumerable.Range(0, scale.GetGroupsCount())
                .Select(group => (scale.GetGroupName(group), Enumerable.Range(0, scale.GetGroupFilesCount(group)).Select(n => scale.GetGroupFile(group, n)).ToArray()))
                .ToList());
            Assert.Equal(Enumerable.Range(0, 10).Select(i => $"GROUP {i:00}"), groups.Select(group => group.Item1));
            // Group 0 holds every file, group g the files whose index is a multiple of g.
            Assert.Equal(Enumerable.Range(0, 45), groups[0].Item2);
            // Of indices 0-44, seven are multiples of 7; the next one, 49, is past the last file.
            Assert.Equal(new[] { 0, 7, 14, 21, 28, 35, 42 }, groups[7].Item2);
        }

        [Fact]
        public void OneBigFileHoldsThousandsOfSamples()
        {
            Clicked clicked = Runner.Value.Click("buttonOneBigFile");

            Assert.Empty(clicked.Messages);
            // Assert.Single also returns the only element.
            var file = Assert.Single(ReadFiles());
            Assert.Equal("HOUSE 1", file.Name);
            // 11000 taken to 9900-13197, of which the five bands keep about three quarters.
            Assert.InRange(file.Weights.Length, 7381, 9838);
        }

        [Fact]
        public void CsvFilesAreWrittenToTheScale()
        {
            string csv = Path.Combine(folder, "weighing.csv");
            // The semicolon-delimited file mixes a comma decimal, a dot decimal, a blank line and
            // a line with no flag column.
            File.WriteAllLines(csv, new[]
            {
                "HOUSE A;2024-05-06 08:00:00;1,234;Light",
                "HOUSE B;2024-05-06 08:01:00;2.5",
                "",
                "HOUSE A;2024-05-06 08:02:30;1.5;Heavy"
            });

            Clicked clicked = Runner.Value.Click("buttonLoadCsvAndWriteToScale", csv, delimiter: CsvDelimiter.SEMICOLON);

            Assert.Empty(clicked.Messages);
            List<(string Name, double[] Weights, FilterFlag[] Flags)> files = ReadFiles();
            // Files come in order of first appearance, and HOUSE A's samples are gathered even
            // though HOUSE B sits between them.
            Assert.Equal(new[] { "HOUSE A", "HOUSE B" }, files.Select(file => file.Name));
            // "1,234" and "1.5" are both read as decimals.
            Assert.Equal(new[] { 1.234, 1.5 }, files[0].Weights);
            Assert.Equal(new[] { FilterFlag.Light, FilterFlag.Heavy }, files[0].Flags);
            Assert.Equal(new[] { 2.5 }, files[1].Weights);
            // The second HOUSE A sample keeps its seconds.
            Assert.Equal(new DateTime(2024, 5, 6, 8, 2, 30), OnScale(scale => scale.GetSampleTimestamp(0, 1)));
        }

        [Fact]
        public void CsvWithABadLineIsReportedAndNothingIsWritten()
        {
            string csv = Path.Combine(folder, "weighing.csv");
            // The first line is valid, yet nothing from it may reach the scale.
            File.WriteAllLines(csv, new[]
            {
                "HOUSE A,2024-05-06 08:00:00,1.234",
                "HOUSE A,2024-05-06 08:01:00,heavy bird"
            });

            Clicked clicked = Runner.Value.Click("buttonLoadCsvAndWriteToScale", csv, delimiter: CsvDelimiter.COMMA);

            Assert.Equal(new[] { "The CSV file cannot be read.\nLine 2: 'heavy bird' is not a weight." }, clicked.Messages);
            Assert.False(File.Exists(memoryFile));
        }

        [Fact]
        public void ChosenLanguageIsTheCultureOfTheToolsTexts()
        {
            // No button is clicked; only the language box is changed.
            Clicked clicked = Runner.Value.Click(null, language: "Deutsch");

            Assert.Equal("de", clicked.UiCulture);
        }

        /// <summary>
        /// Categories split the birds at ±5 % and ±15 % of the average; DEFAULT, the first, has no
        /// limits.
        /// </summary>
        [Fact]
        public void CategoriesSortingWritesTheCategoriesAndFlagsEachBirdByThem()
        {
            Clicked clicked = Runner.Value.Click("buttonWriteDemoData", sortingType: "radioButtonFlagCategories");

            Assert.Empty(clicked.Messages);
            Assert.Equal(SortingMode.Categories, OnScale(scale => scale.GetWeightSortingMode()));
            Assert.Equal(SortingMode.Categories, OnScale(scale => scale.GetFileWeightSortingMode(0)));
            var categories = OnScale(scale => Enumerable.Range(0, 6)
                .Select(i => (scale.GetFileCategoryName(0, i), scale.GetFileCategoryLowLimit(0, i), scale.GetFileCategoryHighLimit(0, i))).ToArray());
            Assert.Equal(new[] { "DEFAULT", "VERY LIGHT", "LIGHT", "AVERAGE", "HEAVY", "VERY HEAVY" }, categories.Select(c => c.Item1));
            // With house 1's average of about 1229: 0.85 × 1229 ≈ 1045, 0.95 × 1229 ≈ 1168, 1.05 ×
            // 1229 ≈ 1291 and 1.15 × 1229 ≈ 1414. The outer limits are 0 and 2000.
            Assert.Equal(new[] { 0, 1045, 1168, 1291, 1414 }, categories.Skip(1).Select(c => c.Item2));
            Assert.Equal(new[] { 1045, 1168, 1291, 1414, 2000 }, categories.Skip(1).Select(c => c.Item3));
            var house1 = ReadFiles()[0];
            for (int i = 0; i < house1.Weights.Length; i++)
            {
                var category = categories[new FlagItem(house1.Flags[i]).GetCategoryIndex()];
                // Weights are scaled by 1000 to the limits' integer units. The +1 admits a weight
                // up to one unit above the high limit.
                Assert.InRange(house1.Weights[i] * 1000, category.Item2, category.Item3 + 1);
            }
        }

        [Theory]
        [InlineData("radioButtonFlagCategories")]
        [InlineData("radioButtonFlagFleshingScore")]
        public void Firmware7RefusesCategoriesAndFleshingScore(string sortingType)
        {
            // Writing the memory file first makes the simulated scale report this firmware.
            File.WriteAllText(memoryFile, "{ \"FirmwareVersion\": \"7.3.0\", \"HardwareVersion\": \"1.0\" }");

            Clicked clicked = Runner.Value.Click("buttonWriteDemoData", sortingType: sortingType);

            Assert.Equal(new[] { "Connected scale has firmware: 7.3.0, but for requested function you need at least 8.0" }, clicked.Messages);
            // The refusal comes before any file is written.
            Assert.Equal(0, OnScale(scale => scale.GetFilesCount()));
        }

        [Fact]
        public void HistogramSampleListSpreadsOverTheFiveCategories()
        {
            var demo = new TestDemoData();
            List<Syvilin.Bat1.Models.WeighingCategory> categories = demo.CreateCategories(1.0f);

            // A fixed seed makes the sample count and bands repeat between runs.
            SampleList samples = demo.CreateHistogramSampleList(new DateTime(2024, 5, 6), 1.0f, 28f, 3000, FlagType.Categorization, new Random(7));

            // About three quarters of 2700-3600, which is 90-120 % of 3000.
            Assert.InRange(samples.Count, 2012, 2679);
            var counts = new int[categories.Count];
            // The list is rewound with First before the Read loop.
            samples.First();
            while (samples.Read())
            {
                int index = samples.Sample.FlagItem.GetCategoryIndex();
                // 1e-6 allows for float rounding at the high limit.
                Assert.InRange(samples.Sample.Weight, categories[index].LowLimit, categories[index].HighLimit + 1e-6);
                counts[index]++;
            }

            // No bird falls to DEFAULT; the middle band, where all five generator bands overlap,
            // gets the most.
            Assert.Equal(0, counts[0]);
            Assert.All(counts.Skip(1), count => Assert.True(count > 0));
            // Index 3 is AVERAGE.
            Assert.Equal(3, Array.IndexOf(counts, counts.Max()));
        }

        /// <summary>
        /// Three broiler flocks, two of six weekly weighings and a current one of four, each in
        /// HOUSE1 and HOUSE2 of scale JOHN and HOUSE3 of scale KATE, with a farm flock over the
        /// three houses, all on the Cobb 500 curve.
        /// </summary>
        [Fact]
        public void BroilerDemoDatabaseHoldsThreeFlocksOfWeeklyWeighings()
        {
            BroilerData data = Runner.Value.CreateBroilerData(Path.Combine(folder, "Bat1.db"), FlagType.Categorization);

            // Per house, 6 + 6 + 4 = 16 weighings; across three houses that is 48.
            Assert.Equal(48, data.SampleCounts.Length);
            Assert.All(data.SampleCounts, count => Assert.InRange(count, 200, 264));
            // The part of each flock name after its first 11 characters names the house or FARM.
            Assert.Equal(new[] { "FARM", "HOUSE1", "HOUSE2", "HOUSE3" }, data.Flocks.Select(flock => flock.Substring(11)).Distinct().OrderBy(name => name));
            // Three flocks, each in three houses plus one farm flock, gives 12.
            Assert.Equal(12, data.Flocks.Length);
            Assert.Equal(new[] { "Cobb 500" }, data.Curves);
            // The set holds every flag seen, sorted, so this checks both which flags appear and
            // that no others do.
            Assert.Equal(Enumerable.Range(129, 5).Select(flag => (FilterFlag) flag).ToArray(), data.Flags);
        }

        /// <summary>
        /// Each read opens and disposes its own connection to the simulated scale.
        /// </summary>
        private static T OnScale<T>(Func<IBat1RwAction, T> read)
        {
            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.LoadDevice());
                return read(bat1.CommunicationLayer);
            }
        }

        /// <summary>
        /// The EEPROM is dumped to a file and read back from it.
        /// </summary>
        private byte[] ReadEeprom()
        {
            string dump = Path.Combine(folder, "dump.hcp");
            using (var bat1 = new Bat1Wrapper())
            {
                Assert.True(bat1.ReadEeprom(dump));
            }

            return File.ReadAllBytes(dump);
        }

        /// <summary>
        /// Returns (name, weights, flags) for each file, in the scale's file order.
        /// </summary>
        private static List<(string Name, double[] Weights, FilterFlag[] Flags)> ReadFiles()
        {
            return OnScale(scale => Enumerable.Range(0, scale.GetFilesCount()).Select(file =>
            {
                int[] samples = Enumerable.Range(0, scale.GetFileSamplesCount(file)).ToArray();
                return (scale.GetFileName(file),
                    samples.Select(sample => scale.GetSampleWeight(file, sample)).ToArray(),
                    samples.Select(sample => FlagItem.Create(scale.GetSampleFlag(file, sample)).Index).ToArray());
            }).ToList());
        }

        private sealed class ToleranceComparer : IEqualityComparer<double>
        {
            private readonly double tolerance;

            public ToleranceComparer(double tolerance)
            {
                this.tolerance = tolerance;
            }

            public bool Equals(double x, double y) => Math.Abs(x - y) <= tolerance;

            /// <summary>
            /// Values within the tolerance must hash alike, so every value hashes to 0.
            /// </summary>
            public int GetHashCode(double value) => 0;
        }

        /// <summary>
        /// Crosses the application-domain boundary by value, so every field must be serializable.
        /// </summary>
        [Serializable]
        public sealed class Clicked
        {
            public string[] Messages;
            public bool LogoAgainEnabled;
            public string UiCulture;
        }

        /// <summary>
        /// Crosses the application-domain boundary by value, so every field must be serializable.
        /// </summary>
        [Serializable]
        public sealed class BroilerData
        {
            public int[] SampleCounts;
            public string[] Flocks;
            public string[] Curves;
            public FilterFlag[] Flags;
        }

        /// <summary>
        /// Runs in the tool's application domain.
        /// </summary>
        public sealed class DiagRunner : MarshalByRefObject
        {
            /// <summary>
            /// Opens FormDiagMain, picks the sorting type, delimiter and language given, and clicks
            /// the button, if any. A file dialog is given the file; the text of each message box
            /// is returned.
            /// </summary>
            public Clicked Click(string button, string file = null, string sortingType = null, CsvDelimiter? delimiter = null, string language = null)
            {
                var clicked = new Clicked();
                var messages = new List<string>();
                // Windows Forms needs an STA thread with its own message loop.
                var thread = new Thread(() =>
                {
                    using (var form = new FormDiagMain())
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        form.Show();
                        // Lets the form finish showing before its controls are changed.
                        Application.DoEvents();
                        if (sortingType != null)
                        {
                            ((RadioButton) form.Controls.Find(sortingType, true).Single()).Checked = true;
                        }

                        if (delimiter != null)
                        {
                            ((ComboBox) form.Controls.Find("delimiterCombobox", true).Single()).SelectedItem = delimiter.Value;
                        }

                        if (language != null)
                        {
                            ((ComboBox) form.Controls.Find("cultureComboBox", true).Single()).SelectedItem = language;
                        }

                        // Captured by the timer handler, so the file is typed into a dialog only
                        // once.
                        bool fileGiven = false;
                        // The timer ticks on this thread, and it keeps ticking inside the modal
                        // loops of dialogs the click opens. That lets Answer close them and
                        // PerformClick return.
                        timer.Tick += (sender, e) => Answer(ref fileGiven, file, messages);
                        timer.Start();
                        if (button != null)
                        {
                            ((Button) form.Controls.Find(button, true).Single()).PerformClick();
                        }

                        timer.Stop();
                        // Single throws if the control is missing.
                        clicked.LogoAgainEnabled = form.Controls.Find("buttonUploadLogoAgain", true).Single().Enabled;
                        // The chosen language is expected to have set this thread's UI culture.
                        clicked.UiCulture = Thread.CurrentThread.CurrentUICulture.Name;
                        form.Close();
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Messages are filled only on the form thread, and they are read after Join.
                thread.Join();
                clicked.Messages = messages.ToArray();
                return clicked;
            }

            /// <summary>
            /// Writes the broiler demo data into a new database as the BAT1 program's database.
            /// </summary>
            public BroilerData CreateBroilerData(string file, FlagType type)
            {
                // Sets the program's static database in the tool's domain, where the demo data
                // writes.
                Bat1Program.Database = new Bat1Database(file);
                new TestDemoData().CreateBroilerData(type);

                List<Weighing> weighings = Bat1Program.Database.ReadWeighingIdList();
                var flags = new SortedSet<FilterFlag>();
                foreach (Weighing weighing in weighings)
                {
                    SampleList samples = weighing.WeighingData.SampleList;
                    samples.First();
                    while (samples.Read())
                    {
                        flags.Add(samples.Sample.FlagItem.Index);
                    }
                }

                return new BroilerData
                {
                    SampleCounts = weighings.Select(weighing => weighing.WeighingData.SampleList.Count).ToArray(),
                    Flocks = Bat1Program.Database.LoadFlockList().List.Select(flock => flock.Name).ToArray(),
                    Curves = Bat1Program.Database.LoadCurveList().List.Select(curve => curve.Name).ToArray(),
                    Flags = flags.ToArray()
                };
            }

            /// <summary>
            /// Reads and closes a message box; types the file into a file dialog and opens it, or
            /// cancels the dialog if it is still open after that.
            /// </summary>
            private static void Answer(ref bool fileGiven, string file, List<string> messages)
            {
                // Closing a form changes OpenForms, so a copy is enumerated.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Both the type and the private text field are found by name. If the field is
                    // absent, GetField returns null and GetValue throws.
                    if (open.GetType().Name == "MessageBoxForm")
                    {
                        messages.Add((string) open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open));
                        open.Close();
                    }
                    else if (Descendants(open).Any(control => control.GetType().Name == "DirComboBox"))
                    {
                        // A dialog still open on a later tick did not take the file. It is
                        // recorded and closed so the click can return.
                        if (fileGiven)
                        {
                            messages.Add("The file dialog did not take " + file);
                            open.Close();
                            continue;
                        }

                        fileGiven = true;
                        // The file name box is the control of exactly type ComboBox with DropDown
                        // style, not a subclass such as DirComboBox.
                        Descendants(open).OfType<ComboBox>().Single(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        // Button texts may carry an & mnemonic.
                        Descendants(open).OfType<Button>().Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    }
                }
            }

            private static IEnumerable<Control> Descendants(Control parent)
            {
                // Depth-first, each parent listed before its children.
                return parent.Controls.Cast<Control>().SelectMany(control => new[] { control }.Concat(Descendants(control)));
            }
        }
    }
}
