/*
 * Replaces an installed MSI-based application with the version in a given MSI file. RunUpdate
 * reads ProductVersion from the MSI and compares it with the installed version. When the file is
 * newer, it stops the GUI process, runs the old uninstall command, installs the new package, and
 * restarts the GUI only if it had been running. Around these steps the registry update state moves
 * from BeforeUninstall to BeforeInstall to None, so AutoUpdateInProgress reports true while a swap
 * is under way or after one was interrupted.
 */
using System;
using System.IO;
using WindowsInstaller;
using NLog;
using Syvilin.AutoUpdate.Process;
using Syvilin.AutoUpdate.Schema;

namespace Syvilin.AutoUpdate
{
    public class UpdateProcess : IUpdateProcess
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string guiProcessName;

        /// <summary>
        /// May be null when no installed application was found; every use is null-checked, so the
        /// update then only installs.
        /// </summary>
        private readonly InstallApplicationProperties appInfo;

        private readonly IUpdateRegistry autoUpdateRegistry;

        public string ApplicationName => this.appInfo?.DisplayName;

        public string ApplicationVersion => this.appInfo?.DisplayVersion;

        /// <summary>
        /// Setup: UpdateProcess constructor.
        /// </summary>
        /// <param name="appInfo">Application properties from Windows Registry</param>
        /// <param name="guiProcessName">Gui process name</param>
        public UpdateProcess(IUpdateRegistry autoUpdateRegistry, InstallApplicationProperties appInfo, string guiProcessName)
        {
            this.guiProcessName = guiProcessName ?? throw new ArgumentNullException("guiProcessName cannot be null");
            this.autoUpdateRegistry = autoUpdateRegistry ?? throw new ArgumentNullException("autoUpdateRegistry cannot be null");
            this.appInfo = appInfo;
        }

        /// <summary>
        /// Update: Run update process.
        /// </summary>
        /// <param name="file">MSI file</param>
        public void RunUpdate(string file)
        {
            var updateFileVersion = GetInstallFileVersion(file);
            // With no installed version the update proceeds. Otherwise, file 2.1.0 against
            // installed 2.1.0 or 2.2.0 returns early and 2.3.0 continues; a missing MSI gives a
            // null version, which counts as already latest.
            if (!String.IsNullOrEmpty(ApplicationVersion) && IsLatestVersion(updateFileVersion, ApplicationVersion))
            {
                logger.Info("Last version is already installed. Update: " + updateFileVersion + ", Current: " + ApplicationVersion + ".");
                return;
            }
            logger.Info("Start auto-update process " + ApplicationVersion + " => " + updateFileVersion + ".");

            try
            {
                // Only a GUI stopped here is restarted later; if it was not running or could not
                // be stopped, it stays off.
                var GUIwasRunning = StopGui();
                logger.Debug($"Restart GUI after finish: {GUIwasRunning}");

                Uninstall();
                Install(file, updateFileVersion);
                // The state is reset to None only after the install succeeds; a throw leaves
                // BeforeUninstall or BeforeInstall in place, so AutoUpdateInProgress stays true.
                this.autoUpdateRegistry.SetUpdateState(UpdateState.None);

                // Start GUI just if it was running before update process.
                if (GUIwasRunning)
                {
                    // StartGui builds the executable path from InstallLocation, so no restart is
                    // attempted without one.
                    if (!String.IsNullOrEmpty(appInfo?.InstallLocation))
                    {
                        logger.Debug("Starting GUI");
                        StartGui();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to start update process.");
                throw;
            }

            logger.Info("Auto-update process finished.");
        }

        private void Uninstall()
        {
            // Without an uninstall command, both the uninstall and its BeforeUninstall state are
            // skipped.
            if (!String.IsNullOrEmpty(appInfo?.UninstallString))
            {
                this.autoUpdateRegistry.SetUpdateState(UpdateState.BeforeUninstall);

                logger.Debug("Uninstall previous version of application : " + ApplicationVersion + ".");
                ProcessUtility.UninstallMsi(appInfo.UninstallString);
            }
        }

        private void Install(string file, string updateFileVersion)
        {
            // Set before the MSI runs, so an interruption here still shows as an update in
            // progress.
            this.autoUpdateRegistry.SetUpdateState(UpdateState.BeforeInstall);

            logger.Debug("Install new version of application : " + updateFileVersion);
            // A null install location is passed through when nothing was installed before.
            ProcessUtility.InstallMsi(file, appInfo?.InstallLocation);
        }

        public bool ApplicationIsLatestVersion(string newVersion)
        {
            return IsLatestVersion(newVersion, ApplicationVersion);
        }

        public bool UpdateFileIsLatestVersion(string newVersion, string msiFile)
        {
            return IsLatestVersion(newVersion, GetInstallFileVersion(msiFile));
        }

        /// <summary>
        /// Returns true when there is nothing to upgrade, meaning a null new version or identical
        /// strings. Otherwise the versions compare numerically, so "1.10" is newer than "1.9". An
        /// empty current version counts as not latest, and a string that Version cannot parse is
        /// logged and rethrown.
        /// </summary>
        private static bool IsLatestVersion(string newVersion, string currentVersion)
        {
            if (newVersion == null || newVersion == currentVersion)
            {
                return true;
            }

            try
            {
                return !String.IsNullOrEmpty(currentVersion) && (new Version(newVersion) <= new Version(currentVersion));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
        }

        private static string GetInstallFileVersion(string msiFile)
        {
            string version = null;

            // A missing file returns null instead of throwing.
            if (!File.Exists(msiFile))
            {
                logger.Info($"Input file does not exist '{msiFile}'");
                return version;
            }
            try
            {
                // On Windows NT the Windows Installer COM object is created from its ProgID; on
                // other platforms a local managed type is instantiated.
                WindowsInstaller.Installer installer = Activator.CreateInstance(Environment.OSVersion.Platform == PlatformID.Win32NT ? Type.GetTypeFromProgID("WindowsInstaller.Installer") : typeof(InstallerStandIn)) as WindowsInstaller.Installer;
                var database = installer.OpenDatabase(msiFile, 0);
                View view = database.OpenView("SELECT Value FROM Property WHERE Property='ProductVersion'");
                view.Execute(null);
                // Fetch returns null when the Property table has no ProductVersion row, which
                // leaves version null; record fields are 1-based, so index 1 is the Value column.
                WindowsInstaller.Record record = view.Fetch();
                
                if (record != null)
                {
                    version = record[1];
                }

                view.Close();
                // COM references are released only when an actual COM object was created.
                if (System.Runtime.InteropServices.Marshal.IsComObject(installer))
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(database);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(installer);
                }
                return version;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to load ProductVersion from MSI package.");
                throw;
            }
        }

        private bool StopGui()
        {
            // Returns true only when a running GUI was found and stopped, and this value decides
            // whether the GUI is restarted.
            var guiProcess = ProcessUtility.GetSingleProcess(this.guiProcessName);
            if (guiProcess != null)
            {
                if (ProcessUtility.StopProcess(this.guiProcessName))
                {
                    logger.Debug($"Stopped GUI process {this.guiProcessName}.");
                    return true;
                }
                else
                {
                    logger.Error($"Cannot stop process: {this.guiProcessName}.");
                }
            }
            return false;
        }

        private void StartGui()
        {
            try
            {
                logger.Debug("Start UI after auto update process.");
                // The executable is expected at <InstallLocation>\<guiProcessName>.exe, for
                // example C:\App\Gui.exe for "Gui".
                ProcessUtility.RunAsUser(Path.Combine(this.appInfo.InstallLocation, $"{this.guiProcessName}.exe"));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Restart application failed.");
                throw;
            }
        }

        public bool AutoUpdateInProgress => this.autoUpdateRegistry.GetUpdateState() != UpdateState.None;
    }
}
