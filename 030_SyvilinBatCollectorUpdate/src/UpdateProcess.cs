/*
 * Reports the installed collector's name and version and updates it in place from an MSI package.
 * RunUpdate reads the package's ProductVersion through the Windows Installer COM object and
 * returns if it is not newer. Otherwise it stops the GUI, uninstalls the old version, installs the
 * new one and clears the registry update state. It restarts the GUI only if the GUI had been
 * running. The registry state is written before each step, so an interrupted run leaves
 * AutoUpdateInProgress true for the next heartbeat.
 */
using System;
using System.IO;
using AutoUpdate;
using NLog;
using Utilities.Process;

namespace Syvilin.Bat.Collector.Update
{
    public class UpdateProcess : IUpdateProcess
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string guiProcessName;
        private readonly InstallApplicationProperties appInfo;
        private readonly IAutoUpdateRegistry autoUpdateRegistry;

        public string ApplicationName => appInfo?.DisplayName;
        public string ApplicationVersion => appInfo?.DisplayVersion;

        public UpdateProcess(IAutoUpdateRegistry autoUpdateRegistry, InstallApplicationProperties appInfo, string guiProcessName)
        {
            this.guiProcessName = guiProcessName ?? throw new ArgumentNullException($"{nameof(guiProcessName)} cannot be null");
            this.autoUpdateRegistry = autoUpdateRegistry ?? throw new ArgumentNullException($"{nameof(autoUpdateRegistry)} cannot be null");
            // appInfo may be null; the name, version and install location then read as null.
            this.appInfo = appInfo;
        }

        public void RunUpdate(string file)
        {
            string updateFileVersion = GetInstallFileVersion(file);
            // An empty installed version skips this check, so a package is installed whenever no
            // version is recorded. With installed 2.0.0 and a 1.9.0 package, the method returns
            // here.
            if (!string.IsNullOrEmpty(ApplicationVersion) && IsLatestVersion(updateFileVersion, ApplicationVersion))
            {
                logger.Info($"Last version is already installed. Update: {updateFileVersion}, App: {ApplicationVersion}.");
                return;
            }

            logger.Info($"Start auto-update process {ApplicationVersion} => {updateFileVersion}.");

            try
            {
                // The GUI's running state is captured before uninstalling, and only a GUI that was
                // running is started again.
                bool guiAlreadyOpen = StopGui();
                Uninstall();
                Install(file, updateFileVersion);
                // Resetting to None marks completion. If any step above throws, the state stays at
                // Uninstall or Install, and AutoUpdateInProgress remains true.
                autoUpdateRegistry.SetUpdateState(UpdateState.None);

                if (guiAlreadyOpen && !string.IsNullOrEmpty(appInfo?.InstallLocation))
                {
                    StartGui();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so callers see the same outcome whether
                // installation succeeded or not.
                logger.Error(ex, "Failed to start update process.");
            }

            logger.Info("Auto-update process finished.");
        }

        private void Uninstall()
        {
            if (!string.IsNullOrEmpty(appInfo?.UninstallString))
            {
                autoUpdateRegistry.SetUpdateState(UpdateState.Uninstall);
                logger.Debug($"Uninstall previous version of collector : {ApplicationVersion}.");

                ProcessUtility.UninstallMsi(appInfo.UninstallString);
            }
        }

        private void Install(string file, string updateFileVersion)
        {
            // Installs only when the registry state is not None, which Uninstall sets when an
            // uninstall string exists. With no uninstall string and no earlier state, nothing is
            // installed, yet RunUpdate still resets the state to None.
            if (AutoUpdateInProgress)
            {
                autoUpdateRegistry.SetUpdateState(UpdateState.Install);
                logger.Debug("Install new version of collector : " + updateFileVersion);

                ProcessUtility.InstallMsi(file, appInfo?.InstallLocation);
            }
        }

        public bool ApplicationIsLatestVersion(string newVersion)
        {
            return IsLatestVersion(newVersion, ApplicationVersion);
        }

        public bool UpdateFileIsLatestVersion(string newVersion, string msiFile)
        {
            return IsLatestVersion(newVersion, GetInstallFileVersion(msiFile));
        }

        public bool AutoUpdateInProgress => autoUpdateRegistry.GetUpdateState() != UpdateState.None;

        /// <summary>
        /// True means no update is needed. A null new version or an exact string match counts as
        /// latest; otherwise both strings are parsed. For example, 1.10.0 against 1.9.0 gives
        /// false, because 1.10 is greater than 1.9. An empty current version gives false. An
        /// unparsable string is logged and gives true, so a bad version never triggers an update.
        /// </summary>
        private static bool IsLatestVersion(string newVersion, string currentVersion)
        {
            if (newVersion == null || newVersion == currentVersion)
            {
                return true;
            }

            try
            {
                return !string.IsNullOrEmpty(currentVersion) && Version.Parse(newVersion) <= Version.Parse(currentVersion);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
            }

            return true;
        }

        /// <summary>
        /// Returns null when the file is missing, the package has no ProductVersion row, or reading
        /// fails.
        /// </summary>
        private static string GetInstallFileVersion(string msiFile)
        {
            string productVersion = null;

            if (File.Exists(msiFile))
            {
                try
                {
                    Type type = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                    WindowsInstaller.Installer installerObj = Activator.CreateInstance(type) as WindowsInstaller.Installer;
                    // Mode 0 opens the package read-only; the view then queries the Property
                    // table, and the first field of the fetched record holds the value.
                    WindowsInstaller.Database database = installerObj.OpenDatabase(msiFile, 0);
                    WindowsInstaller.View view = database.OpenView("SELECT Value FROM Property WHERE Property='ProductVersion'");

                    view.Execute(null);
                    WindowsInstaller.Record productCodeRecord = view.Fetch();
                    if (productCodeRecord != null) productVersion = productCodeRecord[1];
                    view.Close();
                    // The COM objects are released explicitly so the package file is not left held
                    // open.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(database);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(installerObj);

                    return productVersion;
                }
                catch (Exception exception)
                {
                    logger.Error(exception, "Failed to load ProductVersion from MSI package.");
                }
            }

            return productVersion;
        }

        private bool StopGui()
        {
            // Returns true only if a GUI process was found and stopped. A failed stop is logged
            // and returns false, so the GUI is not restarted.
            if (ProcessUtility.GetSingleProcess(guiProcessName) != null)
            {
                bool result = ProcessUtility.StopProcess(guiProcessName);
                if (result)
                {
                    logger.Debug($"Stopped GUI process {guiProcessName}.");
                    return true;
                }

                logger.Error($"Cannot stop process: {guiProcessName}.");
            }

            return false;
        }

        private void StartGui()
        {
            try
            {
                logger.Debug("Start UI after auto update process.");
                // The executable path is the install location plus the process name with .exe; a
                // launch failure is only logged.
                ProcessUtility.RunAsUser(Path.Combine(appInfo.InstallLocation, $"{guiProcessName}.exe"));
            }
            catch (Exception exception)
            {
                logger.Error(exception, "Restart application failed.");
            }
        }
    }
}
