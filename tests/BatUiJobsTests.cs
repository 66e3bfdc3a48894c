using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Ui;
using Syvilin.Bat1.Ui.Forms;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 program's jobs run from its main window as a user runs them: the test clicks the
    /// program's buttons and answers its dialogs, against the simulated scale and the program's
    /// own database on a fresh data folder. The program runs in an application domain of its own
    /// with its configuration file (see BatUiStartTests). Run under xvfb-run.
    /// </summary>
    [Collection("BAT1 simulated scale")]
    public sealed class BatUiJobsTests : IDisposable
    {
        /// <summary>
        /// One program domain serves the whole class: Lazy starts it on first use and every test
        /// reuses it. Tests therefore remove what later tests would see, such as flocks and curves
        /// in their own jobs.
        /// </summary>
        private static readonly Lazy<JobRunner> Runner = new Lazy<JobRunner>(StartProgram);

        private readonly JobRunner runner;

        public BatUiJobsTests()
        {
            runner = Runner.Value;
            // Each test gets an empty scale and no stored weighings. Flocks, curves, templates and
            // the setup are not reset here.
            runner.NewScale();
        }

        public void Dispose()
        {
            // Puts back the default scale settings the scale page may have changed, and leaves no
            // scale connected.
            runner.NoScale();
        }

        private static JobRunner StartProgram()
        {
            var jobRunner = BatUiStartTests.CreateInProgramDomain<JobRunner>("Syvilin.Bat1.Ui.exe.config");
            jobRunner.Start(Path.Combine(Path.GetTempPath(), "bat1jobs-" + Guid.NewGuid().ToString("N")));
            return jobRunner;
        }

        [Fact]
        public void ReadScaleSavesItsWeighingsAndClosingAsksWhileTheyAreUnsaved()
        {
            runner.PutFileOnScale("HOUSE 1", 1200, 1300, 1500);

            string[] result = runner.ReadScaleSaveAllThenReadAgainWithoutSaving();

            Assert.Equal(new[] { "HOUSE 1: 3", "saved", "asked", "still open" }, result);
        }

        [Fact]
        public void WriteConfigWithoutAScaleShowsScaleNotConnected()
        {
            runner.NoScale();

            Assert.Equal(runner.Resource("SCALE_NOT_CONNECTED"), runner.WriteConfigToScale());
        }

        [Fact]
        public void WeighingsPageListsTheStoredWeighingsAndDeletesTheSelectedOne()
        {
            runner.StoreWeighing("HOUSE 1", 1200, 1300);
            runner.StoreWeighing("HOUSE 2", 1400);

            Assert.Equal(new[] { "listed: 2", "HOUSE 2" }, runner.DeleteFirstListedWeighing());
        }

        [Fact]
        public void StatisticsOfTwoWeighingsAddATotalRowAndExportToCsvAndBat1ThatImportsBack()
        {
            runner.StoreWeighing("HOUSE 1", 1000, 1200);
            runner.StoreWeighing("HOUSE 2", 1400, 1600, 1800);

            string[] result = runner.StatisticsExportAndImport();

            Assert.Equal(new[] { "rows: HOUSE 1 2, HOUSE 2 3,  5", "samples shown: 3", "csv lines: 10", "imported: HOUSE 1, HOUSE 1, HOUSE 2, HOUSE 2" }, result);
        }

        [Fact]
        public void BackupFromTheMaintenancePageRestoresTheWeighingsDeletedSince()
        {
            runner.StoreWeighing("HOUSE 1", 1200);

            Assert.Equal(new[] { "after delete: 0", "restored: HOUSE 1" }, runner.BackupDeleteAndRestore());
        }

        [Fact]
        public void PeriodicBackupAddsOneEverySevenDaysAndKeepsTwelve()
        {
            // Twelve backups a week apart, the newest 7 days old: the start adds today's and drops
            // the oldest; a start on the same day adds none.
            Assert.Equal(new[] { "12, newest today, oldest 77 days", "12" }, runner.StartWithTwelveWeeklyBackups());
        }

        [Fact]
        public void DiagnosticsCopyTheDatabaseAndDumpTheScaleMemory()
        {
            Assert.Equal(new[] { "database copy intact", "dump written" }, runner.Diagnostics());
        }

        [Fact]
        public void FlockOfAStoredFileShowsItsWeighingOnTheFlockDay()
        {
            runner.StoreWeighing("HOUSE 1", 1000, 1200);

            Assert.Equal("FLOCK A: day 6, count 2, average 1,100", runner.NewFlockAndShowIt());
        }

        [Fact]
        public void ScaleNameIsFilteredCheckedAndWrittenToTheScale()
        {
            Assert.Equal(new[] { "a typed as A", "? dropped", "VALUE_NOT_VALID", "scale: HOUSE A" }, runner.RenameScale());
        }

        [Fact]
        public void SettingsReadFromTheScaleAreWrittenBackWithTheAddedCategory()
        {
            Assert.Equal("CLASSES: A; minimum 250, limits 1300-1301", runner.AddCategoryAndWriteConfig());
        }

        [Fact]
        public void SettingsTemplateIsSavedOpenedAndDeleted()
        {
            Assert.Equal(new[] { "saved: TEMPLATE A", "opened: TEMPLATE A", "left: 0" }, runner.SaveOpenAndDeleteTemplate());
        }

        [Fact]
        public void LanguageChosenOnTheMaintenancePageIsKeptInTheDatabase()
        {
            Assert.Equal(new[] { "CZECH", "ENGLISH" }, runner.ChangeLanguageTwice());
        }

        [Fact]
        public void ManualResultsRejectABadNumberAndAreSavedAsAWeighing()
        {
            Assert.Equal(new[] { "InvalidNumber", "ManualResultsSaved", "HOUSE 9: 25 x 1500" }, runner.EnterManualResults());
        }

        [Fact]
        public void EditedWeighingKeepsItsNewFileNameAndNote()
        {
            runner.StoreWeighing("HOUSE 1", 1200);

            Assert.Equal("HOUSE 7 / checked", runner.EditFirstWeighing());
        }

        [Fact]
        public void WeighingFilterNarrowsTheListToOneFile()
        {
            runner.StoreWeighing("HOUSE 1", 1000);
            runner.StoreWeighing("HOUSE 2", 1400);

            Assert.Equal(new[] { "all: 2", "HOUSE 2: 1" }, runner.FilterByFile("HOUSE 2"));
        }

        [Fact]
        public void WeighingsInMixedUnitsAreShownInTheUnitsPicked()
        {
            runner.StoreWeighing("HOUSE 1", 1000, 1200);

            Assert.Equal("1.100 kg, 1.500 kg", runner.ShowGramAndKilogramWeighingsInKilograms());
        }

        [Fact]
        public void FleshingScoresRenamedAndAddedInTheScaleSettingsAreWrittenToTheScale()
        {
            Assert.Equal(new[] { "NameIsNotUnique", "FLESHING_SCORE: LEAN, FAT" }, runner.EditFleshingScoresAndWriteConfig());
        }

        [Fact]
        public void GrowthCurveIsSavedWithItsPointsReloadedAndABadWeightIsRefused()
        {
            Assert.Equal(new[] { "InvalidNumber", "CURVE A: 1 50, 7 180", "shown: 1 50, 7 180" }, runner.NewCurveWithPoints());
        }

        [Fact]
        public void CheckedFlockIsDeletedAfterAsking()
        {
            Assert.Equal(new[] { "asked", "listed: 0", "stored: 0" }, runner.DeleteFlock());
        }

        [Fact]
        public void DisplaySettingsAreWrittenToTheScaleAndReadBack()
        {
            Assert.Equal("backlight AlwaysOn, intensity 4, display 1", runner.WriteDisplaySettingsAndReadBack());
        }

        [Fact]
        public void CategoryLowLimitRefusesABadNumberAndRaisesTheHighLimitAboveIt()
        {
            Assert.Equal(new[] { "InvalidNumber", "A: 2000 - 2001" }, runner.EditCategoryLimits());
        }

        [Fact]
        public void TotalRowAveragesTheSamplesOfAllSelectedWeighings()
        {
            runner.StoreWeighing("HOUSE 1", 1000, 1200);
            runner.StoreWeighing("HOUSE 2", 1400, 1600, 1800);

            Assert.Equal("5 x 1,400", runner.StatisticsTotal());
        }

        /// <summary>
        /// Needs an installed printer (CUPS): the print dialog's "print to file" writes PostScript.
        /// </summary>
        [Fact]
        public void TableAndSelectedWeighingArePrintedToAFile()
        {
            runner.StoreWeighing("HOUSE 1", 1000, 1200);

            Assert.Equal(new[] { "table: %!PS", "weighing: %!PS" }, runner.PrintTableAndWeighingToFiles());
        }

        /// <summary>
        /// Runs in the program's application domain.
        /// </summary>
        public sealed class JobRunner : MarshalByRefObject
        {
            /// <summary>
            /// The simulated scale keeps its memory in the JSON file this variable names. When the
            /// variable is unset, the program reports that no scale is connected.
            /// </summary>
            private const string ScaleVariable = "BAT1_SIMULATED_SCALE";
            /// <summary>
            /// Samples are timestamped from here, a minute apart: 08:00, 08:01, 08:02 for three
            /// weights.
            /// </summary>
            private static readonly DateTime FirstSample = new DateTime(2024, 5, 6, 8, 0, 0);

            /// <summary>
            /// Each answer pairs a test that recognises a dialog with the action that closes it.
            /// Answers are used strictly in queue order.
            /// </summary>
            private readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> answers = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
            private readonly List<string> messages = new List<string>();
            private string folder;
            private Action restoreDefaults;

            public void Start(string dataHome)
            {
                folder = dataHome;
                // Set before PrepareDirectories so the folders the program prepares resolve under
                // dataHome.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                Program.PrepareDirectories();
                if (!Program.InitData(null))
                {
                    throw new InvalidOperationException("InitData failed");
                }

                Program.Setup = Program.Database.LoadSetup();
                // English, so the resource strings the jobs compare against match the text the
                // message boxes show.
                Program.ChangeLanguage(SwLanguage.English);
            }

            /// <summary>
            /// A new empty scale and no stored weighings.
            /// </summary>
            public void NewScale()
            {
                Program.Database.DeleteWeighings(Program.Database.ReadWeighingSearchInfo().Select(info => info.id).ToList());
                // A file name never used before, so the simulated scale starts with no files.
                Environment.SetEnvironmentVariable(ScaleVariable, Path.Combine(folder, Guid.NewGuid().ToString("N") + ".json"));
                // Nothing counts as unsaved, so closing the main window asks no question.
                SaveStatus.Saved = true;
                // The scale page edits the shared default settings in place; each test starts from them as they were.
                var defaults = Bat1Wrapper.DefaultConfig;
                var sorting = defaults.WeighingConfig.WeightSorting;
                // The lists are copied now because the scale page edits the originals in place.
                var categories = sorting.Categories.ToList();
                var scores = sorting.FleshingScores.ToList();
                var mode = sorting.Mode;
                var display = defaults.Display;
                restoreDefaults = () =>
                {
                    // The categories list is refilled rather than replaced. The fleshing scores
                    // get a new copy, so a later edit cannot reach the saved one.
                    sorting.Categories.Clear();
                    categories.ForEach(sorting.Categories.Add);
                    sorting.FleshingScores = scores.ToList();
                    sorting.Mode = mode;
                    defaults.Display = display;
                };
            }

            public void NoScale()
            {
                restoreDefaults?.Invoke();
                Environment.SetEnvironmentVariable(ScaleVariable, null);
            }

            public string Resource(string name)
            {
                return Syvilin.Bat1.Ui.Properties.Resources.ResourceManager.GetString(name);
            }

            /// <summary>
            /// One file of samples (grams, males) a minute apart, written the way the diagnostics tool does.
            /// </summary>
            public void PutFileOnScale(string name, params int[] weights)
            {
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.LoadDevice();
                    var scale = bat1.CommunicationLayer;
                    // The file is created, named, made current and sized before its samples are
                    // set. SaveDevice then writes the scale file named by the variable.
                    int file = scale.FileCreate();
                    scale.SetFileName(file, name);
                    scale.SetCurrentFile(file);
                    scale.FileAllocSamples(file, weights.Length);
                    for (int i = 0; i < weights.Length; i++)
                    {
                        scale.SetSampleTimestamp(file, i, FirstSample.AddMinutes(i));
                        scale.SetSampleWeight(file, i, weights[i]);
                        scale.SetSampleFlag(file, i, new FlagItem(FilterFlag.Male).Tansform());
                    }

                    bat1.SaveDevice();
                }
            }

            public string[] ReadScaleSaveAllThenReadAgainWithoutSaving()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    // The answer is queued before the click because PerformClick blocks while the
                    // modal dialog is open. The timer answers the dialog from inside that dialog's
                    // message loop.
                    Answer<FormImportWeighings>(import => Click(import, "buttonSaveAll"));
                    Click(form, "buttonRead");
                    foreach (WeighingSearchInfo info in Program.Database.ReadWeighingSearchInfo())
                    {
                        Weighing weighing = Program.Database.LoadWeighing(info.id);
                        result.Add(weighing.WeighingData.File.Name + ": " + weighing.WeighingData.SampleList.Count);
                    }

                    result.Add(SaveStatus.Saved ? "saved" : "unsaved");

                    // Cancelling the import leaves the second read's weighings unsaved.
                    Answer<FormImportWeighings>(import => Click(import, "buttonCancel"));
                    Click(form, "buttonRead");
                    // No answers the closing question about unsaved weighings and keeps the main
                    // window open.
                    AnswerMessage("No");
                    form.Close();
                    Application.DoEvents();
                    result.Add(messages.Single() == string.Format(Resource("WEIGHINGS_NOT_SAVED"), SaveStatus.ScaleName) ? "asked" : messages.Single());
                    result.Add(form.Visible ? "still open" : "closed");
                    // Reset so that WithMainWindow's own close asks nothing. Otherwise that
                    // question would hang until the deadline.
                    SaveStatus.Saved = true;
                });
                return result.ToArray();
            }

            /// <summary>
            /// A weighing read from the simulated scale and saved as the scale page saves it.
            /// </summary>
            public void StoreWeighing(string name, params int[] weights)
            {
                // A fresh scale for each weighing, so ReadAll returns only this file. The scale
                // stays set for the rest of the test.
                Environment.SetEnvironmentVariable(ScaleVariable, Path.Combine(folder, Guid.NewGuid().ToString("N") + ".json"));
                PutFileOnScale(name, weights);
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.ReadAll(out _, out List<WeighingData> weighings);
                    Program.Database.SaveWeighingList(weighings.Select(data => new Weighing(data)).ToList());
                }
            }

            public string[] DeleteFirstListedWeighing()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonWeighings");
                    Control page = Page(form, "UserControlWeighings");
                    DataGridView grid = AllControls(page).OfType<DataGridView>().Single();
                    result.Add("listed: " + grid.Rows.Count);
                    // Cleared first so exactly one row is selected and only one weighing is
                    // deleted. Row 0 is HOUSE 1 here, which leaves HOUSE 2.
                    grid.ClearSelection();
                    grid.Rows[0].Selected = true;
                    AnswerMessage("Yes");
                    Click(page, "buttonDelete");
                });
                result.AddRange(StoredFiles());
                return result.ToArray();
            }

            public string[] StatisticsExportAndImport()
            {
                var result = new List<string>();
                string csv = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".csv");
                string bat1 = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".bat1");
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonStatistics");
                    Control page = Page(form, "UserControlStatisticsTabs");
                    DataGridView selection = AllControls(page).OfType<DataGridView>().First(grid => grid.Name == "dataGridViewWeighings");
                    selection.SelectAll();
                    Click(page, "buttonShowSelected");
                    DataGridView table = AllControls(page).OfType<DataGridView>().Single(grid => grid.Name == "dataGridWeighings");
                    // Each row reads "file count". The total row has an empty file name, hence
                    // "HOUSE 2 3,  5".
                    result.Add("rows: " + string.Join(", ", table.Rows.Cast<DataGridViewRow>()
                        .Select(row => row.Cells["ColumnFile"].FormattedValue + " " + row.Cells["ColumnCount"].FormattedValue)));
                    ((TabControl)AllControls(page).Single(control => control.Name == "tabControlBottom")).SelectedIndex = 1;
                    // Cell of column 0, row 1 is the HOUSE 2 row with 3 samples. OnMouseDown is
                    // protected, so the click reaches the grid through reflection.
                    Rectangle cell = table.GetCellDisplayRectangle(0, 1, false);
                    var click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
                    typeof(DataGridView).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, new object[] { click });
                    result.Add("samples shown: " + AllControls(page).OfType<DataGridView>().Single(grid => grid.Name == "dataGridViewSamples").Rows.Count);

                    AnswerFile(csv);
                    // Both exports use the same button and differ only in the file name given. The
                    // second one writes the .bat1 file that is imported below.
                    Click(page, "buttonExportAllWeighings");
                    result.Add("csv lines: " + File.ReadAllLines(csv).Length);
                    AnswerFile(bat1);
                    Click(page, "buttonExportAllWeighings");

                    ClickTool(form, "toolStripButtonWeighings");
                    AnswerFile(bat1);
                    Answer<FormImportWeighings>(import => Click(import, "buttonSaveAll"));
                    // The import adds copies next to the stored weighings, so each file is listed
                    // twice afterwards.
                    Click(Page(form, "UserControlWeighings"), "buttonImport");
                });
                result.Add("imported: " + string.Join(", ", StoredFiles().OrderBy(name => name)));
                return result.ToArray();
            }

            public string[] BackupDeleteAndRestore()
            {
                var result = new List<string>();
                string backup = Path.Combine(folder, Guid.NewGuid().ToString("N") + "." + FileExtension.BACKUP);
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonMaintenance");
                    Control page = Page(form, "UserControlMaintenance");
                    AnswerFile(backup);
                    Click(page, "buttonBackup");
                    // Deleted directly in the database between backup and restore, so the restore
                    // has something to bring back.
                    Program.Database.DeleteWeighings(Program.Database.ReadWeighingSearchInfo().Select(info => info.id).ToList());
                    result.Add("after delete: " + StoredFiles().Length);

                    // Queued in the order the dialogs appear: the restore form, its file dialog,
                    // then the message that ends the restore.
                    Answer<FormRestoreBackup>(restore => Click(restore, "buttonOpenFile"));
                    AnswerFile(backup);
                    AnswerMessage("OK");
                    Click(page, "buttonRestore");
                    if (messages.Single() != Resource("RestoreDone"))
                    {
                        throw new InvalidOperationException(messages.Single());
                    }
                });
                result.Add("restored: " + string.Join(", ", StoredFiles()));
                return result.ToArray();
            }

            public string[] StartWithTwelveWeeklyBackups()
            {
                string directory = Path.Combine(Program.DataFolder, "PeriodicBackup");
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }

                Directory.CreateDirectory(directory);
                string prefix = Path.GetFileNameWithoutExtension(Program.DatabaseFileName) + " ";
                for (int week = 1; week <= 12; week++)
                {
                    // Week 1 is 7 days old and week 12 is 84 days old, all at noon.
                    DateTime created = DateTime.Today.AddDays(-7 * week).AddHours(12);
                    // The yyyy-MM-dd HH-mm-ss stamp makes name order match date order. The files
                    // are empty because only their names and count are checked.
                    File.WriteAllText(Path.Combine(directory, prefix + created.ToString("yyyy-MM-dd HH-mm-ss") + "." + FileExtension.BACKUP), "");
                }

                // This start comes a week after the newest backup. It adds today's backup and
                // drops the 84-day one, leaving 12 with the oldest at 77 days.
                Program.InitData(null);
                string[] files = Directory.GetFiles(directory).OrderBy(file => file).ToArray();
                string first = files.Length + ", newest " + (files.Last().Contains(DateTime.Today.ToString("yyyy-MM-dd")) ? "today" : files.Last()) +
                               ", oldest " + (DateTime.Today - DateTime.ParseExact(Path.GetFileNameWithoutExtension(files[0]).Substring(prefix.Length, 10), "yyyy-MM-dd", null)).Days + " days";
                // A second start on the same day adds none, so the count stays at 12.
                Program.InitData(null);
                return new[] { first, Directory.GetFiles(directory).Length.ToString() };
            }

            public string[] Diagnostics()
            {
                var result = new List<string>();
                string copy = Path.Combine(folder, Guid.NewGuid().ToString("N") + "." + FileExtension.DATABASE);
                string dump = Path.Combine(folder, Guid.NewGuid().ToString("N") + "." + FileExtension.HARDCOPY);
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonMaintenance");
                    Control diagnostics = Page(form, "UserControlMaintenance").Controls.Find("userControlDiagnostics", true).Single();
                    AnswerFile(copy);
                    Click(diagnostics, "buttonCopy");
                    result.Add(new Syvilin.Bat1.Database.Database(copy).CheckIntegrity() ? "database copy intact" : "database copy damaged");
                    AnswerFile(dump);
                    Click(diagnostics, "buttonRead");
                    result.Add(File.Exists(dump) && new FileInfo(dump).Length > 0 ? "dump written" : "no dump: " + string.Join("; ", messages));
                });
                return result.ToArray();
            }

            public string NewFlockAndShowIt()
            {
                string shown = null;
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonFlocks");
                    Control page = Page(form, "UserControlFlocks");
                    ((ComboBox) page.Controls.Find("comboBoxFile", true).Single()).SelectedItem = "HOUSE 1";
                    ((DateTimePicker) page.Controls.Find("dateTimePickerStarted", true).Single()).Value = FirstSample.Date.AddDays(-5);
                    Answer<FormName>(name => EnterName(name, "FLOCK A"));
                    Click(page, "buttonNewFlock");
                    var flocks = (CheckedListBox) page.Controls.Find("checkedListBoxFlocks", true).Single();
                    flocks.SetItemChecked(flocks.Items.IndexOf("FLOCK A"), true);
                    Click(page, "buttonShowFlocks");
                    DataGridViewRow row = AllControls(page).OfType<DataGridView>().Single(grid => grid.Name == "dataGridWeighings").Rows[0];
                    shown = row.Cells["ColumnFile"].FormattedValue + ": day " + row.Cells["ColumnDay"].FormattedValue + ", count " +
                            row.Cells["ColumnCount"].FormattedValue + ", average " + row.Cells["ColumnAverage"].FormattedValue;
                    // Flocks outlive the test. They are removed here so DeleteFlock starts with
                    // only its own flock stored.
                    foreach (var flock in Program.Database.LoadFlockList().List)
                    {
                        Program.Database.DeleteFlock(flock.Id);
                    }
                });
                return shown;
            }

            public string[] RenameScale()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    Answer<FormName>(name =>
                    {
                        TextBox box = AllControls(name).OfType<TextBox>().Single();
                        // OnKeyPress is protected. Raising it runs the box's own key filter, which
                        // may change KeyChar or mark the key handled.
                        MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
                        var lower = new KeyPressEventArgs('a');
                        keyPress.Invoke(box, new object[] { lower });
                        result.Add(lower.Handled ? "a dropped" : "a typed as " + lower.KeyChar);
                        var question = new KeyPressEventArgs('?');
                        keyPress.Invoke(box, new object[] { question });
                        result.Add(question.Handled ? "? dropped" : "? kept");
                        AnswerMessage("OK");
                        // Queued behind the message answer: after the blank name is refused, the
                        // name dialog opens again and gets a valid name.
                        Answer<FormName>(again => EnterName(again, "HOUSE A"));
                        EnterName(name, " ");
                    });
                    Click(form, "buttonScaleName");
                    result.Add(messages.Single() == Resource("VALUE_NOT_VALID") ? "VALUE_NOT_VALID" : messages.Single());
                });
                using (var bat1 = new Bat1Wrapper())
                {
                    // Read from the simulated scale file rather than from the window.
                    result.Add("scale: " + bat1.ReadScaleName());
                }

                return result.ToArray();
            }

            public string AddCategoryAndWriteConfig()
            {
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.LoadConfig();
                    var config = bat1.ReadGlobalConfig();
                    // Written to the scale before the window reads it. The job must carry these
                    // values through unchanged, which is why "minimum 250, limits 1300-1301" is
                    // expected.
                    config.WeighingConfig.Saving.MinimumWeight = 250;
                    config.WeighingConfig.WeightSorting.LowLimit = 1300;
                    config.WeighingConfig.WeightSorting.HighLimit = 1301;
                    bat1.WriteConfig(config);
                    bat1.SaveDevice();
                }
                WithMainWindow(form =>
                {
                    Control page = Page(form, "UserControlScale");
                    Click(page, "buttonRead");
                    // The enum value is used as the combo's index, so the item order must match
                    // SortingMode.
                    Choose((ComboBox) page.Controls.Find("comboBoxSortingMode", true).Single(), (int) global::Bat1.Config.SortingMode.Categories);
                    Answer<FormEditCategories>(categories =>
                    {
                        Click(categories, "buttonAddCategory");
                        Click(categories, "buttonSaveDialog");
                    });
                    Click(page, "buttonEditCategories");
                    Click(page, "buttonWriteConfig");
                });
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.LoadConfig();
                    var sorting = bat1.ReadGlobalConfig().WeighingConfig.WeightSorting;
                    return sorting.Mode + ": " + string.Join(", ", sorting.Categories.Select(category => category.Name))
                        + "; minimum " + bat1.ReadGlobalConfig().WeighingConfig.Saving.MinimumWeight + ", limits " + sorting.LowLimit + "-" + sorting.HighLimit;
                }
            }

            public string[] FilterByFile(string file)
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonWeighings");
                    Control page = Page(form, "UserControlWeighings");
                    DataGridView grid = AllControls(page).OfType<DataGridView>().Single();
                    result.Add("all: " + grid.Rows.Count);
                    var files = (ComboBox) page.Controls.Find("comboBoxFile", true).Single();
                    // IndexOf returns -1 for a file that isn't listed, which leaves nothing
                    // selected.
                    Choose(files, files.Items.IndexOf(file));
                    result.Add(file + ": " + grid.Rows.Count);
                });
                return result.ToArray();
            }

            public string ShowGramAndKilogramWeighingsInKilograms()
            {
                string shown = null;
                // A results-only weighing stored in kilograms beside the gram weighing, so the
                // selection mixes units and the units dialog appears.
                var total = new Syvilin.Bat1.Library.Device.Models.StatisticResult(new FlagItem(FilterFlag.All), 10, 1.5f, 0.1f, 6.7f, 80, FirstSample);
                Program.Database.SaveWeighing("SCALE 2", new Syvilin.Bat1.Library.Device.Models.NameNote("HOUSE 2", ""), RecordSource.SAVE, FirstSample.AddDays(1), "",
                    Syvilin.Bat.Common.Units.WeightUnits.Kilogram, new List<Syvilin.Bat1.Library.Device.Models.StatisticResult> { total });
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonStatistics");
                    Control page = Page(form, "UserControlStatisticsTabs");
                    AllControls(page).OfType<DataGridView>().First(grid => grid.Name == "dataGridViewWeighings").SelectAll();
                    Answer<FormUnits>(units =>
                    {
                        var box = (ComboBox) units.Controls.Find("comboBoxUnits", true).Single();
                        box.SelectedItem = box.Items.Cast<string>().Single(item => item == "kg");
                        Click(units, "buttonOk");
                    });
                    Click(page, "buttonShowSelected");
                    DataGridView table = AllControls(page).OfType<DataGridView>().Single(grid => grid.Name == "dataGridWeighings");
                    // Take(2) skips the total row. The 1000 g and 1200 g samples average 1.100 kg,
                    // and the kilogram weighing shows 1.500.
                    shown = string.Join(", ", table.Rows.Cast<DataGridViewRow>().Take(2).Select(row => row.Cells["ColumnAverage"].FormattedValue + " kg"));
                });
                return shown;
            }

            public string[] SaveOpenAndDeleteTemplate()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    Control page = Page(form, "UserControlScale");
                    Answer<FormName>(name => EnterName(name, "TEMPLATE A"));
                    Click(page, "buttonSaveConfig");
                    result.Add("saved: " + string.Join(", ", Program.Database.LoadPredefinedScaleConfigNameList()));

                    Answer<FormOpenScaleConfig>(open =>
                    {
                        ((ListBox) open.Controls.Find("listBoxNames", true).Single()).SelectedItem = "TEMPLATE A";
                        Click(open, "buttonOk");
                    });
                    Click(page, "buttonOpenConfig");
                    result.Add("opened: " + page.Controls.Find("labelConfigName", true).Single().Text);

                    Answer<FormOpenScaleConfig>(open =>
                    {
                        ((ListBox) open.Controls.Find("listBoxNames", true).Single()).SelectedItem = "TEMPLATE A";
                        // Yes answers the delete question. The open dialog then shows again and is
                        // cancelled.
                        AnswerMessage("Yes");
                        Answer<FormOpenScaleConfig>(again => Click(again, "buttonCancel"));
                        Click(open, "buttonDelete");
                    });
                    Click(page, "buttonOpenConfig");
                    result.Add("left: " + Program.Database.LoadPredefinedScaleConfigNameList().Count);
                });
                return result.ToArray();
            }

            public string[] ChangeLanguageTwice()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonMaintenance");
                    Control page = Page(form, "UserControlMaintenance");
                    // The loop ends on English so later jobs still find English messages.
                    foreach (SwLanguage language in new[] { SwLanguage.Czech, SwLanguage.English })
                    {
                        Answer<FormLanguage>(choose =>
                        {
                            ((ComboBox) choose.Controls.Find("comboBoxLanguage", true).Single()).SelectedItem = SwLanguageClass.GetLanguageString(language);
                            Click(choose, "buttonOk");
                        });
                        Click(page, "buttonLanguage");
                        // Read from the database, so the result shows what was stored.
                        result.Add(Program.Database.LoadSetup().Language.ToString());
                    }
                });
                return result.ToArray();
            }

            public string[] EnterManualResults()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonWeighings");
                    Answer<FormManualResults>(manual =>
                    {
                        manual.Controls.Find("comboBoxFile", true).Single().Text = "HOUSE 9";
                        DataGridViewRow total = ((DataGridView) manual.Controls.Find("dataGridViewResults", true).Single()).Rows[0];
                        total.Cells[1].Value = "x";
                        AnswerMessage("OK");
                        // After the refused save, the manual form is again the open dialog, and
                        // this answer enters valid values into it.
                        Answer<FormManualResults>(again =>
                        {
                            total.Cells[1].Value = "25";
                            total.Cells[2].Value = "1500";
                            total.Cells[3].Value = "100";
                            total.Cells[4].Value = "6.7";
                            total.Cells[5].Value = "80";
                            AnswerMessage("OK");
                            Click(again, "buttonSave");
                            // A new entry keeps the window open for the next one.
                            Click(again, "buttonCancel");
                        });
                        // This save is refused because of the "x" and uses the message answer
                        // queued above.
                        Click(manual, "buttonSave");
                    });
                    Click(Page(form, "UserControlWeighings"), "buttonManualResults");
                });
                result.AddRange(messages.Select(message => message == Resource("InvalidNumber") ? "InvalidNumber" : message == Resource("ManualResultsSaved") ? "ManualResultsSaved" : message));
                // Single holds only if the refused save stored nothing.
                Weighing saved = Program.Database.LoadWeighing(Program.Database.ReadWeighingSearchInfo().Single().id);
                var stored = saved.WeighingResults.StatisticResultList.First();
                result.Add(saved.WeighingData.File.Name + ": " + stored.Count + " x " + stored.Average);
                return result.ToArray();
            }

            public string EditFirstWeighing()
            {
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonWeighings");
                    Control page = Page(form, "UserControlWeighings");
                    DataGridView grid = AllControls(page).OfType<DataGridView>().Single();
                    grid.ClearSelection();
                    grid.Rows[0].Selected = true;
                    Answer<FormEditWeighing>(edit =>
                    {
                        edit.Controls.Find("comboBoxFile", true).Single().Text = "HOUSE 7";
                        edit.Controls.Find("textBoxNote", true).Single().Text = "checked";
                        Click(edit, "buttonOk");
                    });
                    Click(page, "buttonEdit");
                });
                Weighing edited = Program.Database.LoadWeighing(Program.Database.ReadWeighingSearchInfo().Single().id);
                return edited.WeighingData.File.Name + " / " + edited.WeighingData.Note;
            }

            public string[] EditFleshingScoresAndWriteConfig()
            {
                WithMainWindow(form =>
                {
                    Control page = Page(form, "UserControlScale");
                    Choose((ComboBox) page.Controls.Find("comboBoxSortingMode", true).Single(), (int) global::Bat1.Config.SortingMode.FleshingScore);
                    Answer<FormEditFleshingScore>(scores =>
                    {
                        var grid = (DataGridView) scores.Controls.Find("dataGridView", true).Single();
                        TypeInCell(grid, 0, 0, "LEAN");
                        Click(scores, "buttonAddFleshingScore");
                        int added = grid.Rows.Count - 1;
                        // Typing LEAN again into the added row is refused as NameIsNotUnique, and
                        // FAT then takes the row.
                        AnswerMessage("OK");
                        TypeInCell(grid, added, 0, "LEAN");
                        TypeInCell(grid, added, 0, "FAT");
                        Click(scores, "buttonSaveDialog");
                    });
                    Click(page, "buttonEditFleshingScore");
                    Click(page, "buttonWriteConfig");
                });
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.LoadConfig();
                    var sorting = bat1.ReadGlobalConfig().WeighingConfig.WeightSorting;
                    return new[]
                    {
                        messages.Single() == Resource("NameIsNotUnique") ? "NameIsNotUnique" : messages.Single(),
                        sorting.Mode + ": " + sorting.FleshingScores.First() + ", " + sorting.FleshingScores.Last()
                    };
                }
            }

            public string[] NewCurveWithPoints()
            {
                var result = new List<string>();
                // The result expects exactly one curve, so curves left from earlier are removed
                // first.
                foreach (var curve in Program.Database.LoadCurveList().List)
                {
                    Program.Database.DeleteCurve(curve.Id);
                }

                // Curves are made in the units last chosen (another job may leave kilograms).
                Program.Setup.CurveUnits = Syvilin.Bat.Common.Units.WeightUnits.G;
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonFlocks");
                    Control page = Page(form, "UserControlFlocks");
                    ((TabControl) page.Controls.Find("tabControl", true).Single()).SelectedIndex = 1;
                    Answer<FormName>(name => EnterName(name, "CURVE A"));
                    Click(page, "buttonNewCurve");
                    var grid = (DataGridView) AllControls(page).OfType<Syvilin.Bat1.Ui.Forms.UserControls.UserControlCurve>().Single().Controls.Find("dataGridView", true).Single();
                    TypeInCell(grid, 0, 0, "1");
                    TypeInCell(grid, 0, 1, "50");
                    TypeInCell(grid, 1, 0, "7");
                    TypeInCell(grid, 1, 1, "180");
                    Click(page, "buttonSaveCurve");
                    TypeInCell(grid, 2, 0, "14");
                    // A weight of "x" in the third row makes the second save fail with
                    // InvalidNumber, so only the two points from the first save are stored.
                    TypeInCell(grid, 2, 1, "x");
                    AnswerMessage("OK");
                    Click(page, "buttonSaveCurve");
                    result.Add(string.Join("; ", messages.Select(message => message == Resource("InvalidNumber") ? "InvalidNumber" : message)));
                });
                var stored = Program.Database.LoadCurveList().List.Single();
                result.Add(stored.Name + ": " + string.Join(", ", stored.PointList.Select(point => point.Day + " " + point.Weight)));
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonFlocks");
                    Control page = Page(form, "UserControlFlocks");
                    ((TabControl) page.Controls.Find("tabControl", true).Single()).SelectedIndex = 1;
                    ((ListBox) page.Controls.Find("listBoxCurves", true).Single()).SelectedIndex = 0;
                    var grid = (DataGridView) AllControls(page).OfType<Syvilin.Bat1.Ui.Forms.UserControls.UserControlCurve>().Single().Controls.Find("dataGridView", true).Single();
                    // The empty last row has no day, hence the filter.
                    result.Add("shown: " + string.Join(", ", grid.Rows.Cast<DataGridViewRow>().Where(row => row.Cells[0].Value != null)
                        .Select(row => row.Cells[0].Value + " " + row.Cells[1].Value)));
                });
                Program.Database.DeleteCurve(stored.Id);
                return result.ToArray();
            }

            public string[] DeleteFlock()
            {
                var result = new List<string>();
                var flock = new Syvilin.Bat1.Library.Device.Models.Flock.FlockDefinition("FLOCK D");
                // The flock is open-ended, running from the first sample's day on.
                flock.Add("HOUSE 1", FirstSample.Date, DateTime.MaxValue);
                Program.Database.SaveFlock(ref flock);
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonFlocks");
                    Control page = Page(form, "UserControlFlocks");
                    var flocks = (CheckedListBox) page.Controls.Find("checkedListBoxFlocks", true).Single();
                    flocks.SetItemChecked(flocks.Items.IndexOf("FLOCK D"), true);
                    AnswerMessage("Yes");
                    Click(page, "buttonDeleteFlock");
                    // The question carries the number of checked flocks, which is 1 here.
                    result.Add(messages.Single() == string.Format(Resource("DeleteFlocks"), 1) ? "asked" : messages.Single());
                    result.Add("listed: " + flocks.Items.Count);
                });
                result.Add("stored: " + Program.Database.LoadFlockList().List.Count);
                return result.ToArray();
            }

            public string WriteDisplaySettingsAndReadBack()
            {
                WithMainWindow(form =>
                {
                    Control display = Page(form, "UserControlScale").Controls.Find("UserControlScaleConfigDisplay", true).Single();
                    // Index 2 of the backlight mode and index 1 of the display mode give
                    // "AlwaysOn" and "display 1" in the result.
                    Choose((ComboBox) display.Controls.Find("comboBoxBacklightMode", true).Single(), 2);
                    ((NumericUpDown) display.Controls.Find("numericUpDownBacklightIntensity", true).Single()).Value = 4;
                    Choose((ComboBox) display.Controls.Find("comboBoxDisplayMode", true).Single(), 1);
                    Click(form, "buttonWriteConfig");
                });
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.LoadConfig();
                    var display = bat1.ReadGlobalConfig().Display;
                    return "backlight " + display.Backlight.Mode + ", intensity " + display.Backlight.Intensity + ", display " + display.Mode;
                }
            }

            public string[] EditCategoryLimits()
            {
                WithMainWindow(form =>
                {
                    Control page = Page(form, "UserControlScale");
                    Choose((ComboBox) page.Controls.Find("comboBoxSortingMode", true).Single(), (int) global::Bat1.Config.SortingMode.Categories);
                    Answer<FormEditCategories>(categories =>
                    {
                        var grid = (DataGridView) categories.Controls.Find("dataGridView", true).Single();
                        Click(categories, "buttonAddCategory");
                        int low = grid.Columns["ColumnLowLimit"].Index;
                        AnswerMessage("OK");
                        // "x" is refused with InvalidNumber. 2000 is then accepted, and the high
                        // limit is raised to 2001, one above it.
                        TypeInCell(grid, 1, low, "x");
                        TypeInCell(grid, 1, low, "2000");
                        Click(categories, "buttonSaveDialog");
                    });
                    Click(page, "buttonEditCategories");
                    Click(page, "buttonWriteConfig");
                });
                using (var bat1 = new Bat1Wrapper())
                {
                    bat1.LoadConfig();
                    // The added category is the last one.
                    var category = bat1.ReadGlobalConfig().WeighingConfig.WeightSorting.Categories.Last();
                    return new[]
                    {
                        messages.Single() == Resource("InvalidNumber") ? "InvalidNumber" : messages.Single(),
                        category.Name + ": " + category.LowLimit + " - " + category.HighLimit
                    };
                }
            }

            public string StatisticsTotal()
            {
                string total = null;
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonStatistics");
                    Control page = Page(form, "UserControlStatisticsTabs");
                    AllControls(page).OfType<DataGridView>().First(grid => grid.Name == "dataGridViewWeighings").SelectAll();
                    Click(page, "buttonShowSelected");
                    // The last row is the total over all 5 samples: (1000 + 1200 + 1400 + 1600 +
                    // 1800) / 5 = 1400. The mean of the two weighing averages would be 1350.
                    DataGridViewRow row = AllControls(page).OfType<DataGridView>().Single(grid => grid.Name == "dataGridWeighings").Rows.Cast<DataGridViewRow>().Last();
                    total = row.Cells["ColumnCount"].FormattedValue + " x " + row.Cells["ColumnAverage"].FormattedValue;
                });
                return total;
            }

            public string[] PrintTableAndWeighingToFiles()
            {
                var result = new List<string>();
                WithMainWindow(form =>
                {
                    ClickTool(form, "toolStripButtonStatistics");
                    Control page = Page(form, "UserControlStatisticsTabs");
                    AllControls(page).OfType<DataGridView>().First(grid => grid.Name == "dataGridViewWeighings").SelectAll();
                    Click(page, "buttonShowSelected");
                    DataGridView table = AllControls(page).OfType<DataGridView>().Single(grid => grid.Name == "dataGridWeighings");
                    table.ClearSelection();
                    // Only row 0 is selected, so printing the selected weighing prints HOUSE 1
                    // alone.
                    table.Rows[0].Selected = true;
                    foreach (string button in new[] { "buttonPrintTable", "buttonPrintSelectedWeighing" })
                    {
                        string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".ps");
                        AnswerPrintToFile(file);
                        Click(page, button);
                        // A PostScript file starts with "%!PS".
                        result.Add((button == "buttonPrintTable" ? "table: " : "weighing: ") + (File.Exists(file) ? File.ReadAllText(file).Substring(0, 4) : "no file"));
                    }
                });
                return result.ToArray();
            }

            /// <summary>
            /// Ticks "print to file" in the next print dialog, prints and names the file.
            /// </summary>
            private void AnswerPrintToFile(string fileName)
            {
                // The print dialog is told from the others by having a check box. "&" is removed
                // because it marks the access key in control texts.
                answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(dialog => AllControls(dialog).OfType<CheckBox>().Any(), dialog =>
                {
                    List<Control> controls = AllControls(dialog).ToList();
                    controls.OfType<CheckBox>().First(box => box.Text.Replace("&", "") == "Print to file").Checked = true;
                    // Queued while the print answer runs, so the file dialog that follows OK is
                    // next in line.
                    AnswerFile(fileName);
                    controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "OK" || b.Text.Replace("&", "") == "Print").PerformClick();
                }));
            }

            /// <summary>
            /// Types the text into the cell as a user does: the edit ends through the grid's checks.
            /// </summary>
            private static void TypeInCell(DataGridView grid, int row, int column, string text)
            {
                grid.CurrentCell = grid.Rows[row].Cells[column];
                grid.BeginEdit(true);
                grid.EditingControl.Text = text;
                // EndEdit runs the grid's validation, which may show a message box. DoEvents lets
                // a queued answer act on it before the next step.
                grid.EndEdit();
                Application.DoEvents();
            }

            /// <summary>
            /// Picks the item as a user does, which commits the choice.
            /// </summary>
            private static void Choose(ComboBox box, int index)
            {
                box.SelectedIndex = index;
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, which is
                // what commits the choice. It is raised through reflection, as a user's pick
                // raises it.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                Application.DoEvents();
            }

            private static void EnterName(FormName form, string name)
            {
                AllControls(form).OfType<TextBox>().Single().Text = name;
                Click(form, "buttonOk");
            }

            private static string[] StoredFiles()
            {
                return Program.Database.ReadWeighingSearchInfo()
                    .Select(info => Program.Database.LoadWeighing(info.id).WeighingData.File.Name).ToArray();
            }

            public string WriteConfigToScale()
            {
                WithMainWindow(form =>
                {
                    AnswerMessage("OK");
                    Click(form, "buttonWriteConfig");
                });
                return messages.Single();
            }

            /// <summary>
            /// Opens the main window, runs the job in it and closes it.
            /// </summary>
            private void WithMainWindow(Action<FormMain> job)
            {
                // WinForms forms need an STA thread.
                BatUiStartTests.ProgramRunner.RunOnStaThread(() =>
                {
                    // Leftovers from the previous window are dropped, so each job sees only its
                    // own messages and answers.
                    messages.Clear();
                    answers.Clear();
                    DateTime deadline = DateTime.Now.AddSeconds(60);
                    // A WinForms timer ticks on the UI thread even while a modal dialog runs its
                    // own message loop, so a dialog opened by a blocking click still gets
                    // answered.
                    using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                    using (var form = new FormMain())
                    {
                        timer.Tick += (s, e) =>
                        {
                            AnswerOpenDialog(form);
                            if (DateTime.Now > deadline)
                            {
                                // A dialog nobody answers: close it so the test fails instead of hanging.
                                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList())
                                {
                                    messages.Add("unanswered " + open.GetType().FullName + ": " + open.Text);
                                    open.Close();
                                }
                            }
                        };
                        timer.Start();
                        form.Show();
                        Application.DoEvents();
                        job(form);
                        form.Close();
                        if (messages.Any(message => message.StartsWith("unanswered")))
                        {
                            // Thrown after the window is closed, so the next job opens a new main
                            // window.
                            throw new InvalidOperationException(string.Join("; ", messages));
                        }
                    }
                });
            }

            private void Answer<T>(Action<T> act) where T : Form
            {
                answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(dialog => dialog is T, dialog => act((T) dialog)));
            }

            /// <summary>
            /// Answers the next message box with its button of this text and keeps its message.
            /// </summary>
            private void AnswerMessage(string button)
            {
                answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(dialog => dialog.GetType().Name == "MessageBoxForm", dialog =>
                {
                    // The message box form keeps its text in this private field. If the field is
                    // not found, the title is kept instead.
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    messages.Add((string) text?.GetValue(dialog) ?? dialog.Text);
                    dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
                }));
            }

            /// <summary>
            /// Types the file name into the next open or save dialog and confirms it.
            /// </summary>
            private void AnswerFile(string fileName)
            {
                // Open and save dialogs are this nested form type. The file name goes into the
                // combo box whose text can be edited.
                answers.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(dialog => dialog.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", dialog =>
                {
                    List<Control> controls = AllControls(dialog).ToList();
                    controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                    controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save" || b.Text.Replace("&", "") == "Open").PerformClick();
                }));
            }

            private static IEnumerable<Control> AllControls(Control parent)
            {
                foreach (Control control in parent.Controls)
                {
                    yield return control;
                    // Depth first, with each control yielded before its children.
                    foreach (Control child in AllControls(control))
                    {
                        yield return child;
                    }
                }
            }

            private void AnswerOpenDialog(Form main)
            {
                if (answers.Count == 0)
                {
                    return;
                }

                // The most recently opened visible modal form other than the main window is
                // answered. Only the queue's head is tried: a dialog that doesn't match it stays
                // open until the deadline closes it. Answers must therefore be queued in the order
                // the dialogs appear.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != main && f.Visible && f.Modal);
                if (dialog != null && answers.Peek().Key(dialog))
                {
                    // Acts after the tick, so a dialog the answer opens gets the next ticks.
                    Action<Form> answer = answers.Dequeue().Value;
                    dialog.BeginInvoke((Action) (() => answer(dialog)));
                }
            }

            private static Control Page(Form form, string name)
            {
                // Find also returns pages that are not shown, and the visible one is the page in
                // use.
                return form.Controls.Find(name, true).Single(page => page.Visible);
            }

            private static void ClickTool(Form form, string name)
            {
                form.Controls.OfType<ToolStrip>().Single().Items[name].PerformClick();
                Application.DoEvents();
            }

            private static void Click(Control parent, string name)
            {
                ((Button) parent.Controls.Find(name, true).Single()).PerformClick();
                // DoEvents lets whatever the click posted run before the next step.
                Application.DoEvents();
            }
        }
    }
}
