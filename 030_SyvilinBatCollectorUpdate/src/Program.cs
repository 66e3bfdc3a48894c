/*
 * Entry point of the updater. It first deletes the folder of a previous updater copy named by the
 * first argument, then asks the installer whether a newer updater is available from the update
 * store. If one is, it launches that copy and ends without sending a heartbeat. Otherwise it runs
 * the heartbeat, which may install a new collector and always restarts its service. All failures
 * in the heartbeat path are logged rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syvilin.AutoUpdate;
using NLog;
using Syvilin.AutoUpdate.Process;

namespace Syvilin.Bat.Collector.Update
{
    internal static class Program
    {
        private const string AppName = "BAT Collector";
        private const string GuiProcessName = "Syvilin.Bat.Collector";
        // The service's key (ModbusSensorsService.Name), which UpdateService matches against ServiceName.
        private const string ServiceName = "ModbusSensorsService";
        private const string ServiceFileName = "ModbusSensors.Service.exe";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly Installer autoUpdateInstaller = new Installer("Syvilin.Bat.Collector.Update.exe", "Syvilin.Bat.Collector.Update.Setup.exe", "Syvilin.Bat.Collector.Update.Setup.Offline.exe");

        /// <summary>
        /// Where the updater's setup is downloaded from; SYVILIN_COLLECTOR_UPDATES points it elsewhere (e.g. at this machine).
        /// </summary>
        private static string UpdateStore => Environment.GetEnvironmentVariable("SYVILIN_COLLECTOR_UPDATES") ?? "https://updates.example/download/";

        static void Main(string[] args)
        {
            // Constructing UpdateLogger replaces the NLog configuration, so it must run before the
            // first log call or earlier messages go to the old setup.
            new UpdateLogger("Collector.Update").SetDebugMode(true);

            logger.Info("Start auto-update application.");

            // With no arguments, or null args, FirstOrDefault yields null and the cleanup is
            // skipped.
            RemovePreviousAutoUpdate(args?.FirstOrDefault());
            // The address is plain concatenation of the store base and the file name, so a store
            // value without a trailing separator glues the file name onto its last segment.
            if (autoUpdateInstaller.Update(out var path, out var parameters, UpdateStore + "Update.setup.exe"))
            {
                logger.Info("Start new process with updated version of auto-update application.");
                // The new updater is started without waiting for it, and this process goes
                // straight to its stop message.
                System.Diagnostics.Process.Start(autoUpdateInstaller.UpdateFile(path), parameters);
            }
            else
            {
                logger.Info("Send heartbeat and try to update collector application.");
                // Blocking on the async heartbeat keeps Main synchronous and stops the process
                // from ending before the update and service start are done.
                RunHeartbeatAsync().GetAwaiter().GetResult();
            }

            logger.Info("Stop auto-update application.");
        }

        private static async Task RunHeartbeatAsync()
        {
            try
            {
                InstallApplicationProperties appProperties = ProcessUtility.GetInstallApplicationProperties(AppName);
                // When no install properties are found, the service file falls back to the bare
                // file name and appInfo stays null for UpdateHeartbeat.
                string serviceFile = appProperties != null ? Path.Combine(appProperties.InstallLocation, ServiceFileName) : ServiceFileName;

                var heartbeat = new UpdateHeartbeat(appProperties, GuiProcessName, ServiceName, serviceFile);
                await heartbeat.RunUpdateHeartbeatAsync();
            }
            catch (Exception exception)
            {
                // Failures while building UpdateHeartbeat are caught here too, for example an
                // unparsable heartbeat URL, so Main still reaches its stop message.
                logger.Error(exception);
            }
        }

        private static void RemovePreviousAutoUpdate(string eTag)
        {
            if (!string.IsNullOrEmpty(eTag))
            {
                string updatePath = autoUpdateInstaller.UpdateFolder(eTag);
                if (Directory.Exists(updatePath))
                {
                    // Waits two seconds before deleting, giving a process that still holds files
                    // in the folder time to exit. Directory.Delete is not guarded, so an exception
                    // here ends the run before any update check.
                    Thread.Sleep(2000);

                    logger.Info("Remove previous version of auto-update application.");
                    Directory.Delete(updatePath, recursive: true);
                }
            }
        }
    }
}
