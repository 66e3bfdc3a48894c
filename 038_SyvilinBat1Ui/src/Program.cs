/*
 * Runs application startup and holds the static state shared by the rest of the UI. Main allows
 * one instance only, prepares data folders, logging, exception handlers, images and the UI
 * language, then behind a splash screen opens or creates the database, loads the setup and runs
 * the main form. Opening the database may copy a file from a previous version, check its
 * integrity, offer a backup restore, update its version and make backups. A heartbeat agent
 * started on a thread-pool thread reports new versions, which are passed to the UI thread through
 * a saved synchronization context, and RunApplicationUpdate installs them. PrepareDirectories must
 * run before anything uses the folder properties or FullDatabaseFileName.
 */
using Bat1;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Syvilin.Bat1.Database;
using Syvilin.Bat1.Heartbeat;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Desktop.WinForms;
using NLog;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Version;
using Syvilin.Bat1.Ui.Forms;
using Syvilin.Logging;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui
{
    public static class Program
    {
        /// <summary>
        /// Database file name made of the short application name, a dot and the database extension.
        /// </summary>
        public static readonly string DatabaseFileName = AppConfig.ApplicationNameSmall + "." + FileExtension.DATABASE;
        public static readonly string ApplicationName = AppConfig.ApplicationName;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();

        public static Database.Database Database { get; set; }
        public static Setup Setup { get; set; }

        private static Heartbeat.Agent heartbeatAgent;
        private static FormMain mainForm;
        private static SynchronizationContext uiContext;

        public static string DataFolder { get; private set; }
        public static string CommonDataFolder { get; private set; }
        public static string TempFolder { get; private set; }

        /// <summary>
        /// Only valid after PrepareDirectories has set DataFolder; before that DataFolder is null
        /// and Path.Combine throws.
        /// </summary>
        public static string FullDatabaseFileName =>
            Path.Combine(new[] { DataFolder, DatabaseFileName });

        public static Image Logo { get; private set; }
        public static Image ProductName { get; private set; }

        /// <summary>
        /// Set by the heartbeat callback on the UI thread and cleared after a successful install.
        /// </summary>
        public static bool NewUpdateIsAvailable { get; private set; }

        public static void PrepareDirectories()
        {
            // Get application directories
            SpecialFolders specialFolders = new SpecialFolders(AppConfig.CompanyDirectory + @"\" +
                                                               AppConfig.ApplicationNameSmall + @"\V" +
                                                               SwVersion.Major.ToString());
            specialFolders.PrepareData(null);
            // Some aliases
            DataFolder = specialFolders.DataFolder;
            CommonDataFolder = specialFolders.CommonDataFolder;
            // Temp directory
            TempFolder = Path.Combine(DataFolder, "Temp");
            if (!Directory.Exists(TempFolder))
            {
                Directory.CreateDirectory(TempFolder);
            }
        }

        /// <summary>
        /// Returns false when an existing database fails its checks, which stops startup; a missing
        /// database is created with its tables and returns true.
        /// </summary>
        private static bool InitDatabase(FormSplash splash, string dbFile)
        {
            // Must run before the Database object checks Exists, so a file copied from a previous
            // version counts as an existing database.
            CheckDatabaseFile(dbFile);

            Database = new Database.Database(dbFile);

            // database already exist?
            if (Database.Exists())
            {
                if (!CheckDatabase(splash))
                {
                    return false;
                }
            }
            else // first time starting application
            {
                Database.CreateDatabase();

                // Create tables first time
                Database.CreateTables();
            }

            return true;
        }

        /// <summary>
        /// Возможно база данных в старой версии программы была расположена в той же папке, что и программа.
        /// Тогда производится попытка перенести ее в текущее место.
        /// </summary>
        /// <param name="dbFile">Имя файла базы данных в текущей версии</param>
        private static void CheckDatabaseFile(string dbFile)
        {
            PreviousVersionChecker previousVersionChecker = new PreviousVersionChecker(DataFolder, DatabaseFileName);
            // Copies only when no current database file exists, so an existing database is never
            // replaced.
            if (!File.Exists(dbFile) && previousVersionChecker.FindPreviousDatabaseVersion())
            {
                CopyDbFile(previousVersionChecker.PreviousVersion.File);
            }
        }

        /// <summary>
        /// Copies database file from the source to the current database file
        /// </summary>
        private static void CopyDbFile(string source)
        {
            // Writes to FullDatabaseFileName rather than to the dbFile passed to
            // CheckDatabaseFile; the two are the same when called through InitData.
            File.Copy(source, FullDatabaseFileName);
        }

        private static bool CheckDatabase(FormSplash splash)
        {
            if (!Database.CheckIntegrity())
            {
                // The splash is hidden so the message and restore dialog are not covered by it;
                // the finally block shows it again even when the user cancels.
                if (splash != null)
                {
                    splash.Hide();
                }

                try
                {
                    logger.Fatal("Database is corrupted");
                    MessageBox.Show(Resources.DATABASE_CORRUPTED, ApplicationName);

                    FormRestoreBackup formRestoreBackup = new FormRestoreBackup();
                    // Cancelling the restore aborts startup. After a restore, startup goes on
                    // without running the integrity check again.
                    if (formRestoreBackup.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                }
                finally
                {
                    if (splash != null)
                    {
                        splash.Show();
                    }
                }
            }

            // Order matters: setup check, then version update, and backups only once the database
            // is known to be supported.
            Database.CheckSetup();

            // The out value holds the database version so it can be logged when the update is
            // refused.
            if (!Database.Update(out var version))
            {
                if (splash != null)
                {
                    splash.Hide();
                }

                logger.Error($"Database: {version} is not supported!");
                MessageBox.Show(Resources.DATABASE_NOT_SUPPORTED, ApplicationName);
                // The splash stays hidden here; Main closes it in its finally block.
                return false;
            }

            StartupBackup.Backup(true);
            PeriodicBackup.Execute();

            return true;
        }

        public static bool InitData(FormSplash splash)
        {
            return InitDatabase(splash, FullDatabaseFileName);
        }

        /// <summary>
        /// Windows Forms dialogs and controls need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Do not run if program is already running
            if (SingleApplication.IsAlreadyRunning())
            {
                // A second launch brings the running instance forward and exits at once.
                SingleApplication.SwitchToCurrentInstance();
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Directories come before the logger, because the logger configuration uses
            // DataFolder.
            PrepareDirectories();
            InitLogger();

            //Handle Winforms UI exceptions
            Application.ThreadException += Application_ThreadException;
            // CatchException sends UI-thread exceptions to the ThreadException handler, which only
            // logs them, so the application keeps running; the AppDomain handler logs exceptions
            // from other threads.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            LoadImages();

            // The saved user setting sets the language early, so the splash and any database
            // messages use it before the setup has been read from the database.
            SwLanguageClass.SetLanguage((SwLanguage) Settings.Default.SwLanguage);

            FormSplash splashScreen = new FormSplash();
            splashScreen.Show();
            splashScreen.Refresh();

            try
            {
                // The finally block still closes and disposes the splash when startup is aborted
                // here.
                if (!InitData(splashScreen))
                {
                    Application.Exit();
                    return;
                }

                // Load main settings
                Setup = Database.LoadSetup();

                // Update language setting to be used in case of user’s devices is without En language.
                ChangeLanguage(Setup.Language);
            }
            finally
            {
                splashScreen.Close();
                splashScreen.Dispose();
            }

            // Applies the language from the loaded setup, asking the user first when it is
            // Unknown, before the main form is built.
            SetLanguage();
            mainForm = new FormMain();

            // Started after mainForm exists, because the new-version callback calls into mainForm.
            ActivateHeartbeat();

            Application.Run(mainForm);
        }

        public static void RunApplicationUpdate()
        {
            // Does nothing until the heartbeat has reported a new version, which also means
            // heartbeatAgent has been created.
            if (!NewUpdateIsAvailable)
                return;

            try
            {
                logger.Info("User invoke update of Bat1 application.");
                if (!heartbeatAgent.InstallUpdate())
                {
                    // A failed install is turned into an exception so it takes the same error path
                    // as a missing file.
                    throw new InvalidOperationException("The update is not ready.");
                }

                NewUpdateIsAvailable = false;
                mainForm.NoUpdateAvailable();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is FileNotFoundException)
            {
                logger.Error(ex, "Application update failed.");
                MessageBox.Show(Resources.UpdateCrash, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // When the update cannot be installed, the download page is opened as a fallback.
                OpenDownloadPage();
            }
        }

        private static void OpenDownloadPage()
        {
            string link = AppConfig.ApplicationDownloadLink;
            // With no link configured nothing is opened.
            if (string.IsNullOrWhiteSpace(link))
                return;

            try
            {
                // Opens the link through the shell with the system's default handler.
                Process.Start(new ProcessStartInfo(link));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentNullException ||
                                       ex is ObjectDisposedException || ex is FileNotFoundException)
            {
                logger.Error(ex, "Open download link page was failed.");
            }
        }

        private static void ActivateHeartbeat()
        {
            // Created here on the UI thread, so work posted to it later runs on that thread.
            uiContext = new WindowsFormsSynchronizationContext();
            // Agent setup runs on a thread-pool thread so it does not hold up the UI; if it fails
            // the error is only logged and no update notices will arrive.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    heartbeatAgent = new Agent(ApplicationName,
                        new Version(SwVersion.Major, SwVersion.Minor, SwVersion.SubMinor, SwVersion.Build),
                        CommonDataFolder);
                    heartbeatAgent.Init();
                    heartbeatAgent.NewVersion += HeartbeatAgent_NewVersion;
                    heartbeatAgent.EnableHeartbeat();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Heartbeat failed!");
                }
            });
        }

        /// <summary>
        /// Called from the agent, not necessarily on the UI thread, so mainForm is updated through
        /// the UI thread's context.
        /// </summary>
        private static void HeartbeatAgent_NewVersion(object sender, EventArgs e)
        {
            // Runs on the agent's thread; only the version string is read here, and the form and
            // flag are changed inside the posted delegate.
            string version = heartbeatAgent.Settings.Heartbeat.UpdateInfo.Version;
            logger.Info("New version: '" + version + "' is available.");
            uiContext.Post(state =>
            {
                mainForm.NewUpdateIsAvailable(version);
                NewUpdateIsAvailable = true;
            }, null);
        }

        private static void SetLanguage()
        {
            if (Setup.Language == SwLanguage.Unknown)
            {
                using (FormLanguage formLanguage = new FormLanguage())
                {
                    // Whatever Setup.Language holds after this dialog closes is applied below.
                    formLanguage.ShowDialog();
                }
            }

            SwLanguageClass.SetLanguage(Setup.Language);
        }

        private static void InitLogger()
        {
            // Logging writes into DataFolder and carries the application name and full version.
            var loggerConfiguration = new SyvilinLoggerConfiguration(DataFolder,
                "https://SENTRY_KEY@sentry.io/SENTRY_PROJECT_ID", ApplicationName,
                new Version(SwVersion.Major, SwVersion.Minor, SwVersion.SubMinor, SwVersion.Build));
            NLog.LogManager.Configuration = loggerConfiguration.InitConfiguration();
            // Debug mode is switched on only after the configuration has been applied.
            loggerConfiguration.SetDebugMode(true);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            logger.Fatal((Exception) e.ExceptionObject, "Unhandled UI Exception");
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            logger.Fatal(e.Exception, "Unhandled Thread Exception");
        }

        private static void LoadImages()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Images are read from the Images folder beside the executable; Image.FromFile keeps
            // each file open while its image is in use.
            Logo = Image.FromFile(Path.Combine(dir, "Images", "Logo.png"));
            ProductName = Image.FromFile(Path.Combine(dir, "Images", "ProductName.png"));
        }

        public static void ChangeLanguage(SwLanguage language)
        {
            // Updates the in-memory setup and the saved user setting; the UI culture is not
            // switched here, and a failed save is only logged, so the language still holds for
            // this session.
            Setup.Language = language;
            Settings.Default.SwLanguage = (byte) Setup.Language;

            try
            {
                Settings.Default.Save();
            }
            catch (System.Exception ex)
            {
                logger.Warn(ex, "Change language exception");
            }
        }

        /// <summary>
        /// Returns a Top Most based window.
        /// This will ensure any dialogs are shown at the top of all other desktop windows,
        /// so the user does not have to search for the internal dialog window.
        /// </summary>
        internal static IWin32Window GetTopMostForm()
        {
            // A new, never-shown form with TopMost set, meant to be passed as the owner of
            // dialogs.
            Form form = new System.Windows.Forms.Form();
            form.TopMost = true;
            return form;
        }
    }
}
