using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoUpdate;
using NLog;
using Utilities.Process;

namespace Syvilin.Bat.Collector.Update
{
    internal static class Program
    {
        private const string AppName = "BAT Collector";
        private const string GuiProcessName = "Syvilin.Bat.Collector";
        private const string ServiceDisplayName = "ModbusSensorsService";
        private const string ServiceFileName = "ModbusSensors.Service.exe";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly AutoUpdateInstaller autoUpdateInstaller = new AutoUpdateInstaller("Syvilin.Bat.Collector.Update.exe");

        static void Main(string[] args)
        {
            new UpdateLogger("Collector.Update").SetDebugMode(true);

            logger.Info("Start auto-update application.");

            RemovePreviousAutoUpdate(args?.FirstOrDefault());
            if (autoUpdateInstaller.Update(out var path, out var parameters, "https://updates.example/download/Update.setup.exe"))
            {
                logger.Info("Start new process with updated version of auto-update application.");
                System.Diagnostics.Process.Start(autoUpdateInstaller.UpdateFile(path), parameters);
            }
            else
            {
                logger.Info("Send heartbeat and try to update collector application.");
                RunHeartbeatAsync().GetAwaiter().GetResult();
            }

            logger.Info("Stop auto-update application.");
        }

        private static async Task RunHeartbeatAsync()
        {
            try
            {
                InstallApplicationProperties appProperties = ProcessUtility.GetInstallApplicationProperties(AppName);
                string serviceFile = appProperties != null ? Path.Combine(appProperties.InstallLocation, ServiceFileName) : ServiceFileName;

                var heartbeat = new UpdateHeartbeat(appProperties, GuiProcessName, ServiceDisplayName, serviceFile);
                await heartbeat.RunUpdateHeartbeatAsync();
            }
            catch (Exception exception)
            {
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
                    Thread.Sleep(2000);

                    logger.Info("Remove previous version of auto-update application.");
                    Directory.Delete(updatePath, recursive: true);
                }
            }
        }
    }
}
