/*
 * Sends one heartbeat with OS and application details, acts on the answer, and then starts the
 * collector service no matter what happened. If the answer's ETag differs from the stored one, its
 * endpoints are written into the settings, and the service is stopped when the settings report a
 * change. Next, a valid update offer newer than the installed version is reused from disk or
 * downloaded, and installed with the service stopped. Last, the answer is stored so the next run
 * can compare ETags. The second constructor takes every collaborator; the first builds the default
 * ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Sensors.Api.Models;
using Settings;
using Settings.Core;
using Settings.Core.Repository;
using OSInfo = Sensors.Api.Models.OSInfo;
using AppInfo = Sensors.Api.Models.AppInfo;
using Syvilin.AutoUpdate;
using Syvilin.AutoUpdate.Process;
using Syvilin.AutoUpdate.Schema;
using Syvilin.Heartbeat.Client;
using Syvilin.Bat.Collector.Update.Update;

namespace Syvilin.Bat.Collector.Update
{
    public class UpdateHeartbeat
    {
        private const string UPDATE_FILE = "bat_collector_update.msi";
        private const string UPDATE_DIRECTORY = "UpdateFile";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly JsonCoreEngine<HeartbeatSettings> heartbeatStorage;
        private readonly IManagerSettings managerSettings;
        private readonly IProvider heartbeatClient;

        private readonly IUpdateProcess updateProcess;
        private readonly IUpdateService updateService;

        private readonly Uri heartbeatUrl;

        /// <summary>
        /// appInfo may be null, as Program passes it when the install lookup finds nothing;
        /// UpdateProcess then reports a null name and version.
        /// </summary>
        public UpdateHeartbeat(InstallApplicationProperties appInfo, string guiProcessName, string serviceDisplayName, string serviceFileName) : this(
            new HeartbeatStorage(),
            new ManagerSettings(),
            new Provider(),
            new UpdateProcess(new UpdateRegistry(@"Software\Syvilin\BAT Collector"), appInfo, guiProcessName),
            new UpdateService(serviceDisplayName, serviceFileName)
            )
        {
        }

        public UpdateHeartbeat(
            JsonCoreEngine<HeartbeatSettings> heartbeatStorage,
            IManagerSettings managerSettings,
            IProvider heartbeatClient,
            IUpdateProcess updateProcess,
            IUpdateService updateService)
        {
            this.heartbeatStorage = heartbeatStorage ?? throw new ArgumentNullException($"{nameof(heartbeatStorage)} cannot be null");
            this.managerSettings = managerSettings ?? throw new ArgumentNullException($"{nameof(managerSettings)} cannot be null");
            this.heartbeatClient = heartbeatClient ?? throw new ArgumentNullException($"{nameof(heartbeatClient)} cannot be null");
            this.updateProcess = updateProcess ?? throw new ArgumentNullException($"{nameof(updateProcess)} cannot be null");
            this.updateService = updateService ?? throw new ArgumentNullException($"{nameof(updateService)} cannot be null");

            // The URL is read once here. A relative or malformed setting throws UriFormatException
            // from the constructor, before any heartbeat is sent.
            this.heartbeatUrl = new Uri(this.managerSettings.HeartbeatUrl);
        }

        public async Task RunUpdateHeartbeatAsync()
        {
            try
            {
                // GetUserInfo runs before sending, so the reported version is the one installed
                // when this run started.
                var heartbeatResult = await heartbeatClient.SendAsync(heartbeatUrl, GetUserInfo());
                // A null answer skips endpoints, update and storage, leaving the previously stored
                // answer in place; the service is still started below.
                if (heartbeatResult != null)
                {
                    // An answer with the saved answer's ETag holds the endpoints that were kept then.
                    if (heartbeatResult.ETag != heartbeatStorage.Load()?.ETag)
                    {
                        UpdateEndpoints(heartbeatResult.Heartbeat?.Endpoints);
                    }

                    // Runs even when the ETag matched, so a matching stored answer never
                    // suppresses the update check.
                    await UpdateApplicationAsync(heartbeatResult.Heartbeat?.UpdateInfo);

                    // Saved only after the update attempt returns. If anything above throws, the
                    // catch skips saving, so the next run compares against the older ETag and
                    // writes the endpoints again.
                    heartbeatStorage.Save(new HeartbeatSettings
                    {
                        TimeStamp = DateTimeOffset.Now,
                        ETag = heartbeatResult.ETag,
                        Heartbeat = heartbeatResult.Heartbeat
                    });
                }
            }
            catch (Exception exception)
            {
                // The heartbeat client and the update process throw on failures; the service is started all the same.
                logger.Error(exception, "Heartbeat or update failed.");
            }

            // Reached on every path, including failures, so a service stopped for new endpoints or
            // for an install is brought back up.
            updateService.Start();
        }

        private void UpdateEndpoints(global::Heartbeat.Endpoint[] endpoints)
        {
            // Null or empty lists are ignored. The service is stopped only when UpdateEndpoints
            // returns true, and it is restarted at the end of RunUpdateHeartbeatAsync.
            if (endpoints != null && endpoints.Any() && managerSettings.UpdateEndpoints(endpoints.ToList()))
            {
                updateService.Stop();
            }
        }

        private async Task UpdateApplicationAsync(global::Heartbeat.UpdateInfo updateInfo)
        {
            // Example: installed 1.2.0, offered 1.3.0, registry state None gives true. With no
            // installed version and state None nothing happens, so a machine without the
            // application gets no first install here. A pending registry state lets an interrupted
            // update continue even without a recorded version.
            if (IsValidUpdate(updateInfo) && 
                !updateProcess.ApplicationIsLatestVersion(updateInfo.Version) && 
                (updateProcess.AutoUpdateInProgress || !string.IsNullOrEmpty(updateProcess.ApplicationVersion)))
            {
                FileInfo updateFile = await GetUpdateFileAsync(updateInfo);
                // A failed or missing download leaves nothing installed and the service running.
                if (updateFile != null && updateFile.Exists)
                {
                    // The service is stopped before the installer runs; RunUpdateHeartbeatAsync
                    // starts it again afterwards.
                    updateService.Stop();
                    updateProcess.RunUpdate(updateFile.FullName);
                }
            }
        }

        private static bool IsValidUpdate(global::Heartbeat.UpdateInfo updateInfo)
        {
            return updateInfo != null && !string.IsNullOrEmpty(updateInfo.Version) && !string.IsNullOrEmpty(updateInfo.Address);
        }

        private UserInfo GetUserInfo()
        {
            // Null system info still yields an OS block, with every field null.
            var systemInfo = managerSettings.SystemInfo;

            return new UserInfo
            {
                Os = new OSInfo
                {
                    Name = systemInfo?.WindowsProductName,
                    Version = systemInfo?.WindowsVersionNumber,
                    Edition = systemInfo?.SystemType,
                    Localization = systemInfo?.SystemLanguage,
                },

                App = new AppInfo
                {
                    Id = updateProcess.ApplicationName,
                    Version = updateProcess.ApplicationVersion,
                    Localization = systemInfo?.UiLanguage
                }
            };
        }

        private async Task<FileInfo> GetUpdateFileAsync(global::Heartbeat.UpdateInfo updateInfo)
        {
            string updateFileName = GetUpdateFilePath(updateInfo.Address);
            // Reuses a file already on disk when its ProductVersion is at least the offered
            // version. For example, offered 1.3.0 and a cached 1.3.0 compare equal, so nothing is
            // downloaded. A missing file reads as a null version, IsLatestVersion returns false,
            // and the file is fetched.
            return updateProcess.UpdateFileIsLatestVersion(updateInfo.Version, updateFileName) ? new FileInfo(updateFileName) : await heartbeatClient.FetchUpdateAsync(updateInfo.Address, updateFileName);
        }

        private static string GetUpdateFilePath(string uri)
        {
            // The local file takes the last path segment of an absolute address, for example a
            // path ending in collector-2.1.msi gives collector-2.1.msi. An address that is not
            // absolute falls back to bat_collector_update.msi.
            string filename = Uri.TryCreate(uri, UriKind.Absolute, out Uri uriResult)
                ? Path.GetFileName(uriResult.LocalPath)
                : UPDATE_FILE;
            // Every download goes into the same UpdateFile folder under the settings folder, so an
            // offer with an existing file name reuses or replaces that file.
            return Path.Combine(AppFolders.Settings, UPDATE_DIRECTORY, filename);
        }
    }
}
