/*
 * Starts the diagnostics Windows Forms application. It prepares directories and configures NLog
 * under the data folder of the Ui program, registers handlers that log any unhandled exception as
 * fatal, then runs the main diagnostics form until it closes.
 */
using System;
using System.Windows.Forms;
using NLog;
using Syvilin.Bat1.Library.Device.Models.Version;
using Syvilin.Logging;

namespace Syvilin.Bat1.Diag
{
    internal static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, or WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            InitLogger();

            Application.ThreadException += Application_ThreadException;
            // Sends UI-thread exceptions to the ThreadException handler instead of ending the
            // process; it must also be set before any window exists.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Application.Run(new FormDiagMain());
        }

        private static void InitLogger()
        {
            // Directories are prepared first so the logging configuration built next can use the
            // data folder.
            Syvilin.Bat1.Ui.Program.PrepareDirectories();
            SyvilinLoggerConfiguration config = new SyvilinLoggerConfiguration(
                Syvilin.Bat1.Ui.Program.DataFolder,
                @"<SENTRY_DSN>",
                "Syvilin.Bat1.Diag",
                new System.Version(SwVersion.Major, SwVersion.Minor, SwVersion.SubMinor, SwVersion.Build));
            LogManager.Configuration = config.InitConfiguration();
            config.SetDebugMode(true);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Covers exceptions from non-UI threads; logging here does not stop the process from
            // terminating.
            logger.Fatal((Exception)e.ExceptionObject, "Unhandled UI Exception");
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            logger.Fatal(e.Exception, "Unhandled Thread Exception");
        }

        readonly static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
