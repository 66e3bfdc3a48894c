/*
 * Keeps a settings document in a JSON file under the data path. It periodically sends system and
 * app details to a heartbeat endpoint, and when a reply names a newer version it downloads a
 * package and installs it later. Init must run first: it loads the saved settings (or defaults
 * with one Settings endpoint), picks the endpoint URI and wires the timer. EnableHeartbeat then
 * either applies an already downloaded package or queues an immediate check, and the hourly timer
 * repeats that check. A static semaphore gates Init and CheckUpdate, and the update path changes
 * heartbeatSavedSettings and writes it back through SaveSettings.
 */
using Heartbeat;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syvilin.Bat.Drop.Core.Diagnostics;
using Syvilin.Heartbeat.Client;
using Windows.Management.Deployment;

namespace Syvilin.Bat.Drop.Core.Heartbeat
{
    /// <summary>
    /// Heartbeat Agent to system.
    /// Implements <see cref="IDisposable" />
    /// </summary>
    /// <seealso cref="IDisposable" />
    public class Agent : IDisposable
    {
        /// <summary>
        /// Sent as the app Id in every payload built by GetInfo.
        /// </summary>
        private const string AppIdentifier = "BatDrop";
        private const string heartbeatFileName = "heartbeat.json";
        /// <summary>
        /// Path of the persisted settings file, fixed in the constructor; LoadSettingsOrDefault and
        /// SaveSettings both read and write this one file.
        /// </summary>
        private readonly string fullName;

        /// <summary>
        /// Used only by DefaultSettings, that is, when no settings file exists yet.
        /// </summary>
        private const string DefaultHeartbeatAddress = "https://sensorsapi.example/v1";

        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Default check heartbeat timer interval
        /// </summary>
        private readonly System.Timers.Timer timer = new System.Timers.Timer(CheckUpdateTimerInterval);

        /// <summary>
        /// Static, so this single slot is shared by every Agent in the process, not just this
        /// instance.
        /// </summary>
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// 2 * 60 * 1000 = 120000 ms; if the wait times out, entered stays false, the body still
        /// runs and Release is skipped.
        /// </summary>
        private const int SemaphoreTimeout = 2 * 60 * 1000;
        /// <summary>
        /// 60 * 60 * 1000 = 3600000 ms; the timer field initializer reads this constant, so
        /// declaration order does not matter.
        /// </summary>
        private const int CheckUpdateTimerInterval = 60 * 60 * 1000; // one hour

        /// <summary>
        /// Heartbeat uri address
        /// </summary>
        private Uri heartbeatUri;

        /// <summary>
        /// Null until Init assigns it; UpdateIsReady, EnableHeartbeat and the update methods
        /// dereference it, so Init has to come first.
        /// </summary>
        private DropSettings heartbeatSavedSettings;

        /// <summary>
        /// File name used by GetUpdateFilePath when the update address is not an absolute URI.
        /// </summary>
        private const string DefaultUpdateName = "bat_drop_update.msixbundle";
        private const string UpdateFolder = "Update";

        /// <summary>
        /// Initializes a new instance of the <see cref="Agent"/> class.
        /// </summary>
        public Agent()
        {
            // Only the path is computed here; the file is read in Init.
            fullName = Path.Combine(DataHelper.DataPath, heartbeatFileName);
        }

        /// <summary>
        ///     Gets a value indicating whether update is ready to install.
        /// </summary>
        /// <value>
        ///     <c>true</c> if update is ready to install; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateIsReady => !string.IsNullOrWhiteSpace(heartbeatSavedSettings.UpdateFullName)
                                    && File.Exists(heartbeatSavedSettings.UpdateFullName);

        /// <summary>
        /// Initializes agent instance.
        /// </summary>
        public void Init()
        {
            // Records whether this call really holds the slot, so finally never releases a slot it
            // did not take.
            var entered = false;
            try
            {
                entered = semaphore.Wait(SemaphoreTimeout);

                heartbeatSavedSettings = LoadSettingsOrDefault();
                // Only the first endpoint of type Settings is used; if there is none, heartbeatUri
                // keeps its previous value, null on first use.
                var endpoint = heartbeatSavedSettings?.Heartbeat?.Endpoints?.FirstOrDefault(f => f.Type == EndpointType.Settings);

                if (endpoint != null)
                {
                    heartbeatUri = new Uri(endpoint.Address);
                }

                // The timer stays idle until EnableHeartbeat sets Enabled.
                timer.Elapsed += Timer_Elapsed;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error during heartbeat Agent initialization.");
                // Rethrown after logging so the caller sees the failure; finally still releases
                // the semaphore.
                throw;
            }
            finally
            {
                if (entered)
                {
                    semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Enable heartbeat
        /// </summary>
        public void EnableHeartbeat()
        {
            logger.Debug("Enable heartbeat");
            // The first tick comes a full interval later, which is why the else branch starts a
            // check right away.
            timer.Enabled = true;

            if (UpdateIsReady)
            {
                var updateInfo = heartbeatSavedSettings.Heartbeat?.UpdateInfo;
                var updateVersion = new Version(updateInfo?.Version ?? "1.0.0.0");
                var currentVersion = GetType().Assembly.GetName().Version;

                if (currentVersion >= updateVersion)
                {
                    ClearUpdateFile();
                    return;
                }

                // No immediate check is queued on this path; the next one waits for the timer.
                RunSilentUpdate();
            }
            else
            {
                // Runs the check on a pool thread so EnableHeartbeat returns without waiting on
                // the network.
                _ = ThreadPool.QueueUserWorkItem(async o =>
                {
                    await CheckUpdate().ConfigureAwait(false);
                });
            }
        }

        private void ClearUpdateFile()
        {
            logger.Info("Update has been applicated. Clear data.");
            // Deletes the package, then clears both fields and saves, so UpdateIsReady reads false
            // after the next Init.
            File.Delete(heartbeatSavedSettings.UpdateFullName);

            heartbeatSavedSettings.Heartbeat.UpdateInfo = null;
            heartbeatSavedSettings.UpdateFullName = null;

            SaveSettings();
        }

        private void RunSilentUpdate()
        {
            logger.Info("Run Silent Update");
            // Restart registration must succeed before installation starts; if it fails, the
            // package is left in place and no install is attempted.
            var result = RelaunchHelper.RegisterApplicationRestart(RestartOptions.None);

            if (result != HResultValue.Ok)
            {
                logger.Error($"Register application restart failed: {result}");
                return;
            }

            var packageManager = new PackageManager();
            // ForceApplicationShutdown lets the installer close the running app; the returned
            // operation is not awaited, so the next log line runs once the request is issued.
            _ = packageManager.AddPackageAsync(
                new Uri(heartbeatSavedSettings.UpdateFullName),
                null,
                DeploymentOptions.ForceApplicationShutdown);

            logger.Info("Silent Update finished");
        }

        /// <summary>
        /// Disable heartbeat
        /// </summary>
        public void DisableHeartbeat()
        {
            logger.Debug("Disable heartbeat");
            // Stops further ticks only; a check already running carries on to completion.
            timer.Enabled = false;
        }

        private async Task CheckUpdate()
        {
            var entered = false;
            try
            {
                entered = await semaphore.WaitAsync(SemaphoreTimeout).ConfigureAwait(false);

                var provider = new Provider();

                logger.Debug($"Try send heartbeat on address: '{heartbeatUri}'");
                // Any exception here or in UpdateSettings is logged as a warning and swallowed, so
                // later ticks still run.
                var settings = await provider.SendAsync(heartbeatUri, GetInfo()).ConfigureAwait(false);

                UpdateSettings(settings);
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Heartbeat check update failed!");
            }
            finally
            {
                if (entered)
                {
                    _ = semaphore.Release();
                }
            }
        }

        /// <summary>
        ///     Update settings.
        /// </summary>
        /// <param name="currentSettings">The current settings.</param>
        private void UpdateSettings(Settings currentSettings)
        {
            // A matching ETag means this reply was already fully processed, so nothing is changed
            // or saved.
            if (currentSettings == null || heartbeatSavedSettings.ETag == currentSettings.ETag)
            {
                return;
            }

            // Order matters: SetHeartbeat reads the address that UpdateEndpoints has just written,
            // and the download follows before the final save.
            UpdateEndpoints(currentSettings.Heartbeat.Endpoints);
            SetHeartbeat();
            GetUpdate(currentSettings);

            // Saves even when GetUpdate did not record the ETag, so an endpoint address change is
            // kept either way.
            SaveSettings();
        }

        /// <summary>
        ///     Get settings update. Sets the <see cref="DropSettings.UpdateFullName"/> if version update is grater and downloadable file exist.
        /// </summary>
        /// <param name="currentSettings">The current settings.</param>
        private void GetUpdate(Settings currentSettings)
        {
            if (currentSettings == null)
            {
                return;
            }

            var updateInfo = currentSettings?.Heartbeat?.UpdateInfo;

            // With no version in the reply, the ETag is accepted at once; with a version, it is
            // stored only after a successful download, so an older or equal version (e.g. 1.5
            // while running 2.0) is reprocessed on every check.
            if (!string.IsNullOrEmpty(updateInfo?.Version))
            {
                var newVersion = new Version(updateInfo?.Version);
                var actualVersion = GetType().Assembly.GetName().Version;

                if (actualVersion < newVersion)
                {
                    heartbeatSavedSettings.Heartbeat.UpdateInfo = currentSettings.Heartbeat.UpdateInfo;

                    // GetUpdate is synchronous, so the calling thread blocks here until the
                    // download ends.
                    GetUpdateAsync(currentSettings.ETag).GetAwaiter().GetResult();
                }
            }
            else
            {
                heartbeatSavedSettings.ETag = currentSettings.ETag;
            }
        }

        /// <summary>
        ///     Gets the asynchronous.
        /// </summary>
        /// <param name="eTag">The e tag.</param>
        private async Task GetUpdateAsync(string eTag)
        {
            var provider = new Provider();
            // The target path is derived from the same address the file is fetched from.
            var file = await provider.FetchUpdateAsync(
                heartbeatSavedSettings.Heartbeat.UpdateInfo.Address,
                GetUpdateFilePath(heartbeatSavedSettings.Heartbeat.UpdateInfo.Address)).ConfigureAwait(false);

            // Without an existing file, UpdateInfo stays set but UpdateFullName and the ETag are
            // unchanged, so the same reply is handled again on the next check.
            if (file != null && file.Exists)
            {
                heartbeatSavedSettings.UpdateFullName = file.FullName;
                heartbeatSavedSettings.ETag = eTag;

                SaveSettings();
                logger.Info("Update installer was download: " + file.FullName);
            }
        }

        private static string GetUpdateFilePath(string updateAddress)
        {
            // An absolute address whose path ends in /pkg/app.msixbundle yields app.msixbundle; a
            // relative or malformed string yields DefaultUpdateName.
            var fileName = Uri.TryCreate(updateAddress, UriKind.Absolute, out var uri)
                ? Path.GetFileName(uri.LocalPath)
                : DefaultUpdateName;

            // Places the package in an Update subfolder of the data path, next to the settings
            // file.
            return Path.Combine(DataHelper.DataPath, UpdateFolder, fileName);
        }

        private void SetHeartbeat()
        {
            // Uses the same selection as Init, now reading the address just copied in by
            // UpdateEndpoints.
            var endpoint = heartbeatSavedSettings?.Heartbeat?.Endpoints?.FirstOrDefault(f => f.Type == EndpointType.Settings);

            if (endpoint != null)
            {
                heartbeatUri = new Uri(endpoint.Address);
            }
        }

        private void UpdateEndpoints(Endpoint[] endpoints)
        {
            if (endpoints == null)
            {
                return;
            }

            // Only the reply's first Settings endpoint is considered; any other endpoint types are
            // ignored.
            var actualEndpoint = endpoints.FirstOrDefault(f => f.Type == EndpointType.Settings);

            if (actualEndpoint == null)
            {
                return;
            }

            var savedEndpoint =
                heartbeatSavedSettings?.Heartbeat?.Endpoints?.FirstOrDefault(f => f.Type == EndpointType.Settings);

            // Only overwrites the address of an already saved Settings endpoint; if none is saved,
            // nothing is added.
            if (savedEndpoint != null)
            {
                savedEndpoint.Address = actualEndpoint.Address;
            }
        }

        private Sensors.Api.Models.UserInfo GetInfo()
        {
            // Builds the payload sent by CheckUpdate: OS details, app Id and version, and a
            // hardware id.
            var userInfo = new Sensors.Api.Models.UserInfo();

                userInfo.Os = new Sensors.Api.Models.OSInfo
                {
                    Name = SystemInfoExtended.WindowsProductName,
                    Edition = SystemInfoExtended.SystemType,
                    Version = SystemInfoExtended.WindowsVersionNumber.ToString(),
                    Localization = SystemInfoExtended.SystemLanguage
                };

                userInfo.App = new Sensors.Api.Models.AppInfo
                {
                    Id = AppIdentifier,
                    Version = GetType().Assembly.GetName().Version.ToString(),
                    Localization = SystemInfoExtended.UiLanguage
                };

                userInfo.HardwareId = SystemInfoExtended.TerminalId;

            return userInfo;
        }

        /// <summary>
        ///     Loads the settings or creates default.
        /// </summary>
        /// <returns>Returns instance of settings.</returns>
        private DropSettings LoadSettingsOrDefault()
        {
            if (!File.Exists(fullName))
            {
                return DefaultSettings();
            }

            var json = File.ReadAllText(fullName);

            // Replaces the whole settings object with the file contents; no field is merged with
            // defaults.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DropSettings>(json);
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        private void SaveSettings()
        {
            // A null settings object is written as an empty file rather than skipping the write.
            var json = heartbeatSavedSettings == null
                ? string.Empty
                : Newtonsoft.Json.JsonConvert.SerializeObject(heartbeatSavedSettings);

            File.WriteAllText(fullName, json);
        }

        /// <summary>
        /// Handles event for check update timer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            => await CheckUpdate().ConfigureAwait(false);

        /// <summary>
        /// Get default settings
        /// </summary>
        /// <returns>Returns instance of default settings</returns>
        private static DropSettings DefaultSettings()
        {
            // One Settings endpoint at the fallback address, with no ETag, update info or
            // downloaded file.
            return new DropSettings
            {
                Heartbeat = new HeartbeatInfo
                {
                    Endpoints = new[]
                    {
                        new Endpoint
                        {
                            Type = EndpointType.Settings,
                            Address = DefaultHeartbeatAddress
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        /// <param name="isDisposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Stops the timer before unsubscribing and disposing it, so no new tick starts in
            // between.
            DisableHeartbeat();

            if (timer == null)
            {
                return;
            }

            timer.Elapsed -= Timer_Elapsed;
            timer.Dispose();
        }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose()
        {
            Dispose(true);
            // Disposal is already done, so the runtime is told not to run a finalizer for this
            // object.
            GC.SuppressFinalize(this);
        }
    }
}
