/*
 * Keeps a background agent that sends an hourly heartbeat with OS, application and hardware
 * details, and downloads a newer installer when the server offers one. Init loads stored settings,
 * sets the heartbeat address and wires the timer, so it must run before EnableHeartbeat or
 * CheckUpdate. Each check sends the heartbeat, merges changed server settings, downloads the
 * update into the data folder and raises NewVersion once the file exists. InstallUpdate then
 * starts a separate broker process to install it. A static semaphore serialises checks,
 * initialisation and cache clearing across every Agent in the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sensors.Api.Models;
using Syvilin.AutoUpdate.Process;
using Syvilin.Heartbeat.Client;
using Syvilin.HardwareId;
using Syvilin.Logging;

namespace Syvilin.Bat1.Heartbeat
{
    using System.Diagnostics;
    using NLog;
    using Utilities;
    using EndpointType = global::Heartbeat.EndpointType;

    /// <summary>
    /// Provides functionality for heartbeat service.
    /// </summary>
    public sealed class Agent : IDisposable
    {
        /// <summary>
        /// Static, so all Agent instances share one lock; a count of 1 lets only one check, Init or
        /// ClearUpdateCache touch Settings and the stored file at a time.
        /// </summary>
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(initialCount: 1);
        private readonly string applicationName;
        private readonly Version applicationVersion;
        /// <summary>
        /// Fallback file name, used only when the update address is not an absolute URI.
        /// </summary>
        private const string UpdateFile = "bat1_update.msi";
        private const string UpdateFolder = "Updates";
        private const string UpdateBroker = "Update.Broker.exe";
        private readonly string dataFolder;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 1 × 60 × 60 × 1000 = 3,600,000 ms, so the timer fires once an hour.
        /// </summary>
        private const int CheckUpdateTimerInterval = 1 /* hours */ * 60 /* minutes */ * 60 /* seconds */ * 1000 /* miliseconds */;
        private readonly System.Timers.Timer timer = new System.Timers.Timer(interval: CheckUpdateTimerInterval);
        private Uri heartbeatUri;
        private readonly SettingsStorage settingsStorage;
        /// <summary>
        /// 2 × 60 × 1000 = 120,000 ms that a caller waits for the shared lock before giving up.
        /// </summary>
        private const int SemaphoreTimeout = 2 /* minutes */ * 60 /* seconds */ * 1000 /* miliseconds */;

        /// <summary>
        /// Initializes a new instance of the <see cref="Agent"/>.
        /// </summary>
        /// <param name="applicationName">Heartbeat application name.</param>
        /// <param name="applicationVersion">Heartbeat application version.</param>
        /// <param name="dataFolder">The heart beat data folder.</param>
        public Agent(string applicationName, Version applicationVersion, string dataFolder)
        {
            this.applicationName = applicationName;
            this.applicationVersion = applicationVersion;
            // Only the data folder is checked for null, because the settings storage and the
            // update download path are built from it.
            this.dataFolder = dataFolder ?? throw new ArgumentNullException(paramName: nameof(dataFolder));
            this.settingsStorage = new SettingsStorage(path: dataFolder);
        }

        /// <summary>
        /// Occurs when new version of application is available.
        /// </summary>
        public event EventHandler NewVersion;

        /// <summary>
        /// Gets or sets heart beat settings.
        /// </summary>
        public HeartbeatConfiguration Settings { get; set; }

        /// <summary>
        /// Gets value indicating whether update is ready to install.
        /// </summary>
        public bool UpdateIsReady => !string.IsNullOrWhiteSpace(value: Settings.UpdateFullName) && File.Exists(path: Settings.UpdateFullName);

        /// <summary>
        /// Enable heartbeat, check and download update.
        /// </summary>
        public void EnableHeartbeat()
        {
            this.logger.Debug("Enable heartbeat");
            this.timer.Enabled = true;
            // Runs the first check at once on the thread pool instead of waiting an hour for the
            // first timer tick.
            ThreadPool.QueueUserWorkItem(callBack: async o => await this.CheckUpdate().ConfigureAwait(continueOnCapturedContext: false));
        }

        /// <summary>
        /// Disable check and download update.
        /// </summary>
        public void DisableHeartbeat()
        {
            this.logger.Debug("Disable heartbeat");
            this.timer.Enabled = false;
        }

        /// <summary>
        /// Download update if is available.
        /// </summary>
        /// <returns>Represents the asynchronous operation.</returns>
        public async Task CheckUpdate()
        {
            var lockTaken = false;
            try
            {
                // A timed-out wait is logged and the check is skipped; unlike Init and
                // ClearUpdateCache, it does not throw.
                lockTaken = await semaphore.WaitAsync(millisecondsTimeout: SemaphoreTimeout).ConfigureAwait(continueOnCapturedContext: false);
                if (!lockTaken)
                {
                    this.logger.Warn(message: "Heartbeat check update skipped, lock wait timed out.");
                    return;
                }

                // An update already downloaded on an earlier run only raises NewVersion again,
                // with no heartbeat sent.
                if (this.UpdateIsReady)
                {
                    this.Invoke();
                    return;
                }

                var provider = new Provider();
                this.logger.Debug(message: $"Try send heartbeat on address: '{this.heartbeatUri}'");
                var settings = await provider.SendAsync(heartbeatUrl: this.heartbeatUri, userInfo: this.GetInfo()).ConfigureAwait(continueOnCapturedContext: false);
                // No settings in the reply means nothing to merge, so stored settings stay as they
                // are.
                if (settings == null)
                {
                    return;
                }

                this.UpdateSettings(heartbeatSettings: settings);
            }
            catch (Exception e)
            {
                // Every failure, network errors included, is logged and swallowed, so neither the
                // timer callback nor the thread-pool work item sees an exception.
                this.logger.Warn(exception: e, message: "Heartbeat check update failed!");
            }
            finally
            {
                if (lockTaken)
                {
                    semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Run update broker, which install new version of application.
        /// </summary>
        /// <returns>Returns <code>true</code> if the update broker was executed successfully.</returns>
        public bool InstallUpdate()
        {
            if (!this.UpdateIsReady)
            {
                return false;
            }

            // The broker name is relative, so it is looked up in the process's current working
            // directory.
            if (!File.Exists(path: UpdateBroker))
            {
                throw new FileNotFoundException(message: $"Update broker file: '{UpdateBroker}' not found!");
            }

            this.logger.Info(message: "Starting update broker application");
            // Starts the broker and returns without waiting for it to finish, so true means only
            // that it was launched.
            ProcessUtility.LaunchApp(
                path: UpdateBroker,
                arguments: string.Empty,
                windowStyle: ProcessWindowStyle.Minimized);

            return true;
        }

        /// <summary>
        /// Notifies outher objects to release resources (<see cref="timer" />).
        /// </summary>
        public void Dispose()
        {
            // Stops the timer before unhooking the handler, so no further ticks start checks.
            this.DisableHeartbeat();
            if (this.timer == null)
            {
                return;
            }

            this.timer.Elapsed -= this.Timer_Elapsed;
            this.timer.Dispose();
        }

        /// <summary>
        /// Initializes HeartBeat service.
        /// </summary>
        public void Init()
        {
            var lockTaken = false;
            try
            {
                lockTaken = semaphore.Wait(millisecondsTimeout: SemaphoreTimeout);
                if (!lockTaken)
                {
                    throw new TimeoutException(message: "Heartbeat lock wait timed out.");
                }

                // Settings must be loaded here before any check, because UpdateIsReady and
                // UpdateSettings read them.
                this.Settings = this.settingsStorage.GetSettingsOrDefault();
                this.SetHeartbeat();

                // The handler is attached only here, so without Init the hourly timer raises no
                // checks.
                this.timer.Elapsed += this.Timer_Elapsed;
            }
            catch (Exception e)
            {
                this.logger.Error(exception: e, message: "Error during heartbeat Agent initialization.");
                throw;
            }
            finally
            {
                if (lockTaken)
                {
                    semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Clears update cache information from storage.
        /// </summary>
        public void ClearUpdateCache()
        {
            var lockTaken = false;
            try
            {
                lockTaken = semaphore.Wait(millisecondsTimeout: SemaphoreTimeout);
                if (!lockTaken)
                {
                    throw new TimeoutException(message: "Heartbeat lock wait timed out.");
                }

                this.logger.Debug(message: "Clear update cache");
                // An empty name makes UpdateIsReady false, so the next check sends a heartbeat and
                // may download again.
                this.Settings.UpdateFullName = "";
                this.settingsStorage.Save(settings: this.Settings);
            }
            catch (Exception e)
            {
                this.logger.Error(exception: e, message: "Clear update data");
                throw;
            }
            finally
            {
                if (lockTaken)
                {
                    semaphore.Release();
                }
            }
        }

        private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The awaited check catches its own exceptions, so this event handler does not throw.
            await this.CheckUpdate().ConfigureAwait(continueOnCapturedContext: false);
        }

        private void UpdateSettings(Settings heartbeatSettings)
        {
            // Matching ETags mean the server settings are unchanged since the last processed
            // reply, so nothing is updated or saved.
            if (this.Settings.ETag == heartbeatSettings.ETag)
            {
                return;
            }

            // Any new heartbeat address is copied into local settings first, so SetHeartbeat can
            // rebuild the URI used by the next check.
            this.UpdateEndpoints(endpoints: heartbeatSettings.Heartbeat.Endpoints);
            this.SetHeartbeat();
            this.GetUpdate(heartbeatSettings: heartbeatSettings);

            // Saved even when no update was downloaded, so a changed heartbeat address persists.
            this.settingsStorage.Save(settings: this.Settings);
        }

        private void GetUpdate(Settings heartbeatSettings)
        {
            // With no version offered, only the ETag is stored, so the same settings are skipped
            // next time.
            if (!string.IsNullOrEmpty(value: heartbeatSettings?.Heartbeat?.UpdateInfo?.Version))
            {
                var version = new System.Version(version: heartbeatSettings?.Heartbeat?.UpdateInfo?.Version);
                // Rebuilds the running version from its four parts for comparison with the server
                // version.
                var appVersion = new System.Version(
                    major: this.applicationVersion.Major,
                    minor: this.applicationVersion.Minor,
                    build: this.applicationVersion.Build,
                    revision: this.applicationVersion.Revision);

                if (appVersion < version)
                {
                    this.Settings.Heartbeat.UpdateInfo = heartbeatSettings.Heartbeat.UpdateInfo;
                    // Blocks the calling check until the download finishes, which keeps the shared
                    // lock held for the whole download.
                    this.GetUpdateAsync(eTag: heartbeatSettings.ETag).GetAwaiter().GetResult();
                }
            }
            else if (heartbeatSettings != null)
            {
                this.Settings.ETag = heartbeatSettings.ETag;
            }
        }

        private async Task GetUpdateAsync(string eTag)
        {
            var provider = new Provider();
            var fileInfo = await provider.FetchUpdateAsync(
                address: this.Settings.Heartbeat.UpdateInfo.Address,
                fileName: this.GetUpdateFilePath(updateAddress: this.Settings.Heartbeat.UpdateInfo.Address)).ConfigureAwait(continueOnCapturedContext: false);

            // The ETag is stored only after the file exists, so a failed download is retried on
            // the next hourly check.
            if (fileInfo != null && fileInfo.Exists)
            {
                this.Settings.UpdateFullName = fileInfo.FullName;
                this.Settings.ETag = eTag;

                this.settingsStorage.Save(settings: this.Settings);
                // Listeners are told only after the file path is saved, so a later UpdateIsReady
                // check already finds the file.
                this.Invoke();
            }
        }

        private string GetUpdateFilePath(string updateAddress)
        {
            var result = Uri.TryCreate(uriString: updateAddress, uriKind: UriKind.Absolute, result: out var uri)
                ? Path.GetFileName(path: uri.LocalPath)
                : UpdateFile;

            return Path.Combine(path1: this.dataFolder, path2: UpdateFolder, path3: result);
        }

        private void UpdateEndpoints(global::Heartbeat.Endpoint[] endpoints)
        {
            if (endpoints == null)
            {
                return;
            }

            // Only the first heartbeat-type endpoint from the server is used; other endpoint types
            // are ignored.
            var endpoint = endpoints.FirstOrDefault(predicate: f => f.Type == EndpointType.Heartbeat);
            if (endpoint == null)
            {
                return;
            }

            // If local settings have no heartbeat endpoint, the server address is dropped rather
            // than added.
            var localEndpoint = this.Settings?.Heartbeat?.Endpoints.FirstOrDefault(predicate: f => f.Type == EndpointType.Heartbeat);
            if (localEndpoint == null)
            {
                return;
            }

            // Changes the endpoint object inside Settings in place, so saving Settings persists
            // the new address.
            localEndpoint.Address = endpoint.Address;
        }

        private void SetHeartbeat()
        {
            var endpoint = this.Settings?.Heartbeat?.Endpoints.FirstOrDefault(predicate: f => f.Type == EndpointType.Heartbeat);
            if (endpoint != null)
            {
                // Without a heartbeat endpoint the previous URI is kept.
                this.heartbeatUri = new Uri(uriString: endpoint.Address);
            }
        }

        private void Invoke()
        {
            this.NewVersion?.Invoke(sender: this, e: new EventArgs());
        }

        private UserInfo GetInfo()
        {
            // Collects the OS name, edition, version and language, the application name, version
            // and UI language, and a hardware id for the heartbeat request.
            return new UserInfo
            {
                Os = new OSInfo
                {
                    Name = SystemInfoHelper.GetOperationSystemDetail(),
                    Edition = SystemInfo.SystemType,
                    Version = SystemInfo.OsVersionString,
                    Localization = SystemInfo.SystemLanguage
                },
                App = new AppInfo
                {
                    Id = this.applicationName,
                    Version = this.applicationVersion.ToString(),
                    Localization = SystemInfo.UiLanguage
                },
                HardwareId = HwId.SystemId
            };
        }
    }
}
