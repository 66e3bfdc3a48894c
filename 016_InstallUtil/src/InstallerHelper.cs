/*
 * Runs as the custom installer action for the application setup. Each of Install, Commit,
 * Uninstall and Rollback first calls Init, which reads the company directory and short application
 * name from the target executable's config; later steps build file names from that name. Install
 * adds FTDI driver INF files through PnPutil and installs an auto-update component, then copies
 * this app's appSettings into the updater's config. Commit copies the installed executable and
 * config to the short name and runs the updater's scheduled task. Every step logs to a shared
 * file, and caught exceptions are only logged, not rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Desktop.WinForms;

namespace InstallUtil
{
    [System.ComponentModel.RunInstaller(true)]
    public class InstallerHelper : Installer
    {
        private const string PnPutil = "PnPutil.exe";
        /// <summary>
        /// Milliseconds that LaunchApp waits for each PnPutil run, which is two minutes.
        /// </summary>
        private const int MaximumInstallationDelay = 120000;
        private const string targetName = "Syvilin.Bat1.Ui";
        private const string exeSuffix = ".exe";
        private const string configSuffix = ".config";

        /// <summary>
        /// Used only as a label in the exception log line.
        /// </summary>
        private enum Operation
        {
            Install,
            Commit,
            Uninstall,
            Rollback
        }

        private readonly bool is64bitOs = System.Environment.Is64BitOperatingSystem;
        /// <summary>
        /// Empty until Init reads it from config, so GetExeForConfig and the rename and cleanup
        /// paths depend on Init having run first.
        /// </summary>
        private string appNameSmall = string.Empty;
        /// <summary>
        /// Comes from Settings.GetAutoUpdate, which hands out one cached instance to every caller.
        /// </summary>
        private readonly Syvilin.AutoUpdate.Installer autoUpdate = Settings.GetAutoUpdate();

        public InstallerHelper()
        {
        }

        /// <summary>
        /// GetExeForConfig runs before appNameSmall is set, so on a first call with no installed
        /// target executable it falls back to ".exe". Missing CompanyDirectory or
        /// ApplicationNameSmall keys make the indexer return null, and .Value then throws. With
        /// company directory "A", short name "B" and software major version 8, SpecialFolders gets
        /// A\B\V8.
        /// </summary>
        public void Init()
        {
            var configTarget = ConfigurationManager.OpenExeConfiguration(GetExeForConfig());

            var compDir = configTarget.AppSettings.Settings["CompanyDirectory"].Value;
            appNameSmall = configTarget.AppSettings.Settings["ApplicationNameSmall"].Value;

            new SpecialFolders(
                Path.Combine(
                    compDir,
                    appNameSmall,
                    "V" + Syvilin.Bat1.Library.Device.Models.Version.SwVersion.Major.ToString()));
            Log("Init - end");
        }

        /// <summary>
        /// Static, with a fixed path under CommonApplicationData, so it works before Init and from
        /// static helpers. Install passes deleteLog true so each install run starts a fresh file.
        /// </summary>
        private static void Log(string msg, bool deleteLog = false)
        {
            var dataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            var dataLogdir = Path.Combine(dataDir, "Syvilin", "Bat1", "V8", "Logs");
            var logfile = Path.Combine(dataDir, "Syvilin", "Bat1", "V8", "Logs", "Bat1.log");
            if (deleteLog && File.Exists(logfile))
            {
                File.Delete(logfile);
            }

            if (!Directory.Exists(dataLogdir))
            {
                Directory.CreateDirectory(dataLogdir);
                // The folder is new here, so access rights are set once, right after creation.
                DirectoryHelper.GrantAccess(dataLogdir);
            }

            // Each line is prefixed with the local time in the sortable "s" pattern.
            File.AppendAllText(logfile, string.Format("{0:s}: {1}\n", DateTime.Now, msg));
        }

        /// <summary>
        /// Prefers the full path of the installed target executable. Otherwise it returns a bare
        /// relative name built from appNameSmall.
        /// </summary>
        private string GetExeForConfig()
        {
            string exe = Path.Combine(TargetDir, targetName + exeSuffix);
            if (!File.Exists(exe))
            {
                return appNameSmall + exeSuffix;
            }

            return exe;
        }

        /// <summary>
        /// The installer's "targetdir" parameter wins. If it is blank, the folder of the
        /// "assemblypath" parameter is used. Both values are logged on every read.
        /// </summary>
        public string TargetDir
        {
            get
            {
                try
                {
                    var targetDir = Context.Parameters["targetdir"];
                    Log("TargetDir: '" + targetDir + "'");

                    if (string.IsNullOrWhiteSpace(targetDir))
                    {
                        targetDir = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
                    }
                    Log("TargetDir from assembly: '" + targetDir + "'");
                    return targetDir;
                }
                catch (Exception ex)
                {
                    Log("EXCEPTION: " + ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// True only when the parameter parses as the integer 1. A missing value, text, or a number
        /// such as 2 gives false, and so does any exception.
        /// </summary>
        public bool InstallCalvolorLegacyDriver
        {
            get
            {
                try
                {
                    int installCalvolorLegacy;
                    if (!int.TryParse(Context.Parameters["installCalvolorLegacy"], out installCalvolorLegacy))
                    {
                        return false;
                    }

                    return installCalvolorLegacy == 1;
                }
                catch (Exception ex)
                {
                    Log("EXCEPTION: cannot get property install calvolor legacy " + ex.Message);
                    return false;
                }
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // Starts a new log for this install run.
                Log("Install - start", true);

                Init();
                base.Install(stateSaver);
                InstallInfDrivers(GetInfDrivers());

                // Skipped while an auto-update is running, so the updater does not reinstall
                // itself.
                if (!autoUpdate.AutoUpdateInProgress)
                {
                    Log("auto update install");
                    autoUpdate.Install(
                        Path.Combine(
                            Syvilin.AutoUpdate.Installer.OnlineStore,
                            Settings.UpdateSetupFileName));
                    Log("auto update installed");
                    UpdateAppSettingsForUpdater();
                    Log("auto update settings updated");
                }

                Log("Install - end");
            }
            catch (Exception ex)
            {
                ErrorDisplay(ex, Operation.Install);
            }
        }

        /// <summary>
        /// Takes the whole appSettings element from this app's config and puts it in place of every
        /// appSettings element in the updater's config, found with a lazy regex match. If the start
        /// tag is at 10 and the end tag at 50, the substring runs from 10 with length 50 − 10 + 14
        /// = 54, which includes the closing tag. If either tag is missing, Substring throws and
        /// Install logs the exception.
        /// </summary>
        private void UpdateAppSettingsForUpdater()
        {
            var etag = GetUpdaterETag();
            var updaterConfig = autoUpdate.UpdateFile(etag) + configSuffix;
            var updaterConfigText = File.ReadAllText(updaterConfig);
            var ownConfigText = File.ReadAllText(GetExeForConfig() + configSuffix);

            var start = ownConfigText.IndexOf("<appSettings>", StringComparison.InvariantCultureIgnoreCase);
            var endTag = "</appSettings>";
            var end = ownConfigText.IndexOf(endTag, StringComparison.InvariantCultureIgnoreCase);
            var appSettings = ownConfigText.Substring(start, end - start + endTag.Length);

            var result = Regex.Replace(updaterConfigText, "<appSettings>([\\s\\S]*?)<\\/appSettings>", appSettings);
            File.WriteAllText(updaterConfig, result);
        }

        /// <summary>
        /// The registry key path is Software\Syvilin plus the updater executable name.
        /// </summary>
        private static string GetUpdaterETag()
        {
            return new Syvilin.AutoUpdate.UpdateRegistry(
                Path.Combine("Software", "Syvilin", Settings.UpdateApplicationName + Settings.ExeSuffix)).Etag;
        }

        public override void Commit(IDictionary savedState)
        {
            try
            {
                Log("Commit - start");

                Init();
                base.Commit(savedState);

                // Runs after base.Commit so the installed files are already in place.
                RenameTargetFile();
                autoUpdate.RunScheduledTask();

                Log("Commit - end");
            }
            catch (Exception ex)
            {
                ErrorDisplay(ex, Operation.Commit);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                Log("Uninstall - start");

                Init();
                // Removes the updater before the base uninstall. Commit's renamed copies are
                // deleted afterwards because the base uninstall does not track them.
                if (!autoUpdate.AutoUpdateInProgress)
                {
                    Log("auto update uninstall");
                    autoUpdate.Unistall();
                }

                base.Uninstall(savedState);

                var ownExe = Path.Combine(TargetDir, appNameSmall + exeSuffix);
                Clean(new []
                {
                    ownExe,
                    ownExe + configSuffix
                });

                Log("Uninstall - end");
            }
            catch (Exception ex)
            {
                ErrorDisplay(ex, Operation.Uninstall);
            }
        }

        public override void Rollback(IDictionary savedState)
        {
            try
            {
                Log("Rollback - start");

                Init();
                if (!autoUpdate.AutoUpdateInProgress)
                {
                    Log("auto update uninstall");
                    autoUpdate.Unistall();
                }

                base.Rollback(savedState);
                
                Log("Rollback - end");
            }
            catch (Exception ex)
            {
                ErrorDisplay(ex, Operation.Rollback);
            }
        }

        /// <summary>
        /// Deletes any earlier copies, then copies both the target executable and its config to the
        /// short-name file names, overwriting existing files.
        /// </summary>
        private void RenameTargetFile()
        {
            var tDir = TargetDir;
            var exeOld = Path.Combine(tDir, targetName + exeSuffix);
            var exeTarget = Path.Combine(tDir, appNameSmall + exeSuffix);

            Clean(new[]
            {
                exeTarget,
                exeTarget + configSuffix
            });

            File.Copy(exeOld, exeTarget, true);
            File.Copy(exeOld + configSuffix, exeTarget + configSuffix, true);
        }

        /// <summary>
        /// A null array is ignored, and files that are absent are skipped.
        /// </summary>
        private static void Clean(string[] files)
        {
            if (files == null)
            {
                return;
            }

            foreach (var file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Looks for PnPutil in three places in turn. First is %windir%\Sysnative, which a 32-bit
        /// process uses to reach the 64-bit System32. Next is the system directory. Last, on 64-bit
        /// systems only, is Windows\sysnative. If none is found, pnPutil keeps the last path it
        /// probed and is still launched once per driver.
        /// </summary>
        private void InstallInfDrivers(IEnumerable<string> drivers)
        {
            if (drivers == null || !drivers.Any())
            {
                return;
            }

            string pnPutil = Environment.ExpandEnvironmentVariables("%windir%\\Sysnative\\PnPutil.exe");

            var pnPutilExists = File.Exists(pnPutil);

            Log(string.Format("pnputil check01='{0}'; file exist={1}", pnPutil, pnPutilExists));

            if (!pnPutilExists)
            {
                pnPutil = Path.Combine(Environment.SystemDirectory, PnPutil);

                pnPutilExists = File.Exists(pnPutil);

                Log(string.Format("pnputil check02='{0}'; file exist={1}", pnPutil, pnPutilExists));

                if (!pnPutilExists && is64bitOs)
                {
                    pnPutil = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "sysnative",
                        PnPutil);

                    pnPutilExists = File.Exists(pnPutil);

                    Log(string.Format("pnputil check03='{0}'; file exist={1}", pnPutil, pnPutilExists));
                }
            }

            foreach (var driver in drivers)
            {
                LaunchApp(pnPutil, PnPutilInstallParameters(driver));
            }
        }

        /// <summary>
        /// Waits at most MaximumInstallationDelay and does not read the exit code, so the install
        /// goes on after a timeout or a failed run.
        /// </summary>
        private static void LaunchApp(string fileName, string arguments = "",
            ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal)
        {
            var info = new ProcessStartInfo();
            info.FileName = fileName;
            info.Arguments = arguments;
            info.WindowStyle = windowStyle;
            using (var process = Process.Start(info))
            {
                Log("start process: " + fileName + "; " + arguments);
                process.WaitForExit(MaximumInstallationDelay);
            }
        }

        /// <summary>
        /// For "C:\d\a.inf" this returns: -i -a "C:\d\a.inf", with quotes so that paths with spaces
        /// still work.
        /// </summary>
        private static string PnPutilInstallParameters(string driverPath)
        {
            return "-i -a \"" + driverPath + "\"";
        }

        /// <summary>
        /// The two calvolor FTDI INF files are always listed. The legacy bus INF is added only when
        /// the installCalvolorLegacy parameter is 1.
        /// </summary>
        private List<string> GetInfDrivers()
        {
            var targetDir = TargetDir;

            var installCalvolorLegacyDriver = InstallCalvolorLegacyDriver;
            Log(string.Format("Install legacy driver? {0}", installCalvolorLegacyDriver));

            var infDrivers = new List<string>
            {
                Path.Combine(targetDir, "Drivers", "calvolor", "ftdiport.inf"),
                Path.Combine(targetDir, "Drivers", "calvolor", "ftdibus.inf")
            };

            if (installCalvolorLegacyDriver)
            {
                infDrivers.Add(Path.Combine(targetDir, "Drivers", "calvolor", "ftdibus_legacy.inf"));
            }

            return infDrivers;
        }

        /// <summary>
        /// Only writes the operation name and message to the log, so the calling installer step
        /// ends normally.
        /// </summary>
        private static void ErrorDisplay(Exception e, Operation op)
        {
            Log("EXCEPTION: " + op + ": " + e.Message);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposes the instance taken from Settings.GetAutoUpdate.
            autoUpdate?.Dispose();
        }
    }
}
