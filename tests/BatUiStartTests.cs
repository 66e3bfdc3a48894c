using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Ui;
using Syvilin.Bat1.Ui.Forms;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 program's start through its own Program code on a fresh data folder, and its main
    /// window with each page opened. The program reads its appSettings on first use, so it runs in
    /// an application domain of its own with the program's configuration file. Forms need a
    /// display: run under xvfb-run.
    /// </summary>
    public class BatUiStartTests
    {
        /// <summary>
        /// Lazy makes the tests share one program start and one data folder. A failed start is
        /// cached by Lazy and rethrown to every test, so all three fail with the same error.
        /// </summary>
        private static readonly Lazy<ProgramRunner> Runner = new Lazy<ProgramRunner>(StartProgram);

        /// <summary>
        /// A program reads its appSettings from its own .exe.config, so it runs in an app domain of its own.
        /// </summary>
        internal static T CreateInProgramDomain<T>(string configurationFile) where T : MarshalByRefObject
        {
            // ApplicationBase is the test folder, so the new domain loads the same assemblies. The
            // configuration file has to sit beside them.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var domain = AppDomain.CreateDomain(typeof(T).Name, null, new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, configurationFile)
            });
            // T is a MarshalByRefObject, so this returns a proxy and every call on it runs in the
            // new domain.
            return (T) domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        private static ProgramRunner StartProgram()
        {
            var runner = CreateInProgramDomain<ProgramRunner>("Syvilin.Bat1.Ui.exe.config");
            // A new folder under the temp path on every run, so the database is always created
            // rather than found.
            runner.Start(Path.Combine(Path.GetTempPath(), "bat1ui-" + Guid.NewGuid().ToString("N")));
            return runner;
        }

        [Fact]
        public void StartPreparesFoldersCreatesDatabaseAndLoadsSetup()
        {
            ProgramRunner runner = Runner.Value;

            Assert.StartsWith(runner.DataHome, runner.DataFolder);
            Assert.EndsWith(Path.Combine("Syvilin", "Bat1", "V8"), runner.DataFolder);
            Assert.True(Directory.Exists(Path.Combine(runner.DataFolder, "Temp")));
            Assert.Equal(Path.Combine(runner.DataFolder, "Bat1.db"), runner.DatabaseFile);
            Assert.True(File.Exists(runner.DatabaseFile));
            Assert.True(runner.DatabaseIsIntact);
            // No language is chosen in a new database, so Program.SetLanguage asks for one.
            Assert.Equal(SwLanguage.Unknown, runner.InitialLanguage);
        }

        [Fact]
        public void LanguageChosenOnceIsKeptInTheDatabase()
        {
            ProgramRunner runner = Runner.Value;

            runner.ChooseLanguage();

            Assert.Equal(SwLanguage.English, runner.Language);
            Assert.Equal(SwLanguage.English, runner.StoredLanguage);
        }

        [Fact]
        public void MainWindowOpensEachPageOfItsToolbar()
        {
            string[] pages = Runner.Value.OpenEachPage();

            Assert.Equal(new[]
            {
                "UserControlScale", "UserControlWeighings", "UserControlStatisticsTabs", "UserControlFlocks",
                "UserControlMaintenance", "UserControlUpdate"
            }, pages);
        }

        /// <summary>
        /// Runs in the program's application domain.
        /// </summary>
        public sealed class ProgramRunner : MarshalByRefObject
        {
            public string DataHome { get; private set; }
            public SwLanguage InitialLanguage { get; private set; }
            public string DataFolder => Program.DataFolder;
            public string DatabaseFile => Program.FullDatabaseFileName;
            public bool DatabaseIsIntact => Program.Database.CheckIntegrity();
            public SwLanguage Language => Program.Setup.Language;
            public SwLanguage StoredLanguage => Program.Database.LoadSetup().Language;

            /// <summary>
            /// What Program.Main does before the main window: folders, database and setup.
            /// </summary>
            public void Start(string dataHome)
            {
                DataHome = dataHome;
                // Set before PrepareDirectories: the first test expects DataFolder to lie under
                // this folder.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                Program.PrepareDirectories();
                // A false return is turned into an exception so the start fails outright instead
                // of leaving Program half set up.
                if (!Program.InitData(null))
                {
                    throw new InvalidOperationException("InitData failed");
                }

                Program.Setup = Program.Database.LoadSetup();
                // Read here, before any test can choose a language. It stays Unknown whichever
                // test runs first.
                InitialLanguage = Program.Setup.Language;
            }

            public void ChooseLanguage()
            {
                // Forms need an STA thread, and the test thread's apartment is not set here.
                RunOnStaThread(() =>
                {
                    using (var form = new FormLanguage())
                    {
                        form.Show();
                        // Single throws unless the form has exactly one button. Its click is
                        // expected to set and store English.
                        form.Controls.OfType<Button>().Single().PerformClick();
                    }
                });
            }

            /// <summary>
            /// Clicks each toolbar button and returns the page shown after each click.
            /// </summary>
            public string[] OpenEachPage()
            {
                string[] shown = null;
                RunOnStaThread(() =>
                {
                    using (var form = new FormMain())
                    {
                        form.Show();
                        form.NewUpdateIsAvailable("8.1.0");
                        // Lets pending messages run before the toolbar and the panel are read.
                        Application.DoEvents();

                        ToolStrip toolStrip = form.Controls.OfType<ToolStrip>().Single();
                        Panel pages = form.Controls.OfType<Panel>().Single();
                        // ToArray runs the lazy Select at once, so every click happens while the
                        // form is still open.
                        shown = toolStrip.Items.OfType<ToolStripButton>().Select(button =>
                        {
                            button.PerformClick();
                            Application.DoEvents();
                            if (!button.Checked)
                            {
                                throw new InvalidOperationException(button.Name + " is not checked");
                            }

                            // Single fails the test when no page, or more than one, is visible
                            // after a click.
                            return pages.Controls.OfType<UserControl>().Single(page => page.Visible).GetType().Name;
                        }).ToArray();
                        form.Close();
                    }
                });
                return shown;
            }

            internal static void RunOnStaThread(Action action)
            {
                Exception error = null;
                var thread = new Thread(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // Kept and rethrown on the calling thread. An exception left unhandled on
                        // this thread would end the process, not fail the test.
                        error = ex;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                if (error != null)
                {
                    // The error goes out as text only, inside the message.
                    throw new InvalidOperationException("Failed on the UI thread: " + error);
                }
            }
        }
    }
}
