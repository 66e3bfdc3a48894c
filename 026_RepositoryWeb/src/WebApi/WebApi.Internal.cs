/*
 * Connects this machine to a cloud device service and a statistics service, and keeps a local map
 * from device UIDs to cloud IDs. LoginAsync stores the tokens and service addresses, pushes them
 * into the three API clients and registers this machine as a terminal. After that, every cloud
 * operation runs through ConcurentAuthorizedFuncAsync, which runs one call at a time on a static
 * semaphore, refreshes a rejected access token once and retries, and turns any failure into false
 * or null. Token changes are saved through the settings manager and announced by the
 * ConnectivityStatusChanged event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using Api.Common;
using Api.Common.Models;
using Bat.Api.Client;
using Bat.Api.Models;
using Bat.Api.Models.Enums;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;
using NLog;
using Repository.Web.Extensions;
using Repository.Web.Model;
using Settings;
using Settings.DeviceSettings;
using Sensors.Api.Client;
using Settings.DeviceSettings.SourceSettings;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Cognito.Service;
using Syvilin.HardwareId;
using DeviceType = Bat.Api.Models.Enums.DeviceType;

namespace Repository.Web.WebApi
{
    public class WebApi : IWebApi
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static with a count of one, so at most one wrapped cloud call runs at a time across
        /// every WebApi instance, which also keeps token refreshes from overlapping.
        /// </summary>
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// This machine's hardware ID, used as the cloud ID of the terminal device and as the
        /// fallback terminal name.
        /// </summary>
        private readonly Guid hwId;
        /// <summary>
        /// Maps a device UID to its cloud ID; a missing key or a null value means the device has no
        /// cloud counterpart, and statistics, updates and deletes for it are refused.
        /// </summary>
        private readonly ConcurrentDictionary<string, Guid?> deviceMapping;
        private readonly IManagerSettings settingsManager;

        /// <summary>
        /// Each client keeps its own address, token and timeout in its Configuration, so
        /// UpdateApiInfo must run after every change to them.
        /// </summary>
        private readonly StatsApi statsApi = new StatsApi(new Configuration());
        private readonly DeviceApi deviceApi = new DeviceApi(new Configuration());
        private readonly LocationApi locationApi = new LocationApi(new Configuration());

        /// <summary>
        /// In milliseconds, the unit Configuration.Timeout is set in below.
        /// </summary>
        private const int ApiResponseTimeout = 120 * 1000; // 120s

        private Url batApi;
        private Url sensorsApi;
        private string accessToken;
        private string refreshToken;
        private string idToken;
        private string userName;
        private CognitoSettings cognitoSettings;

        /// <summary>
        /// The incoming dictionary is copied, so later changes to it are not seen here and entries
        /// added here are not written back to it.
        /// </summary>
        public WebApi(Dictionary<string, Guid?> deviceMapping, IManagerSettings settingsManager)
        {
            this.settingsManager = settingsManager;
            this.deviceMapping = new ConcurrentDictionary<string, Guid?>(deviceMapping);
            hwId = HwId.SystemId;
        }
        public event EventHandler<WebApiConnectionInfo> ConnectivityStatusChanged;

        /// <summary>
        /// Built fresh on each read from the current fields; Logged is Unauthorized only when
        /// accessToken is null, so a cleared login reports Unauthorized while any present token
        /// reports Ok.
        /// </summary>
        public WebApiConnectionInfo ConnectionInfo => new WebApiConnectionInfo
        {
            Login = new Login
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken,
                IdToken = idToken,
                CognitoSettings = cognitoSettings,
                UserName = userName,
            },
            BatApi = batApi,
            SensorsApi = sensorsApi,
            Logged = accessToken == null ? LoggedStatus.Unauthorized : LoggedStatus.Ok
        };

        /// <summary>
        /// Returns false at once for a null info and leaves the current state untouched; otherwise
        /// it replaces every token and address, and a null Login clears all tokens.
        /// </summary>
        public async Task<bool> LoginAsync(WebApiConnectionInfo info)
        {
            if (info == null)
                return false;

            accessToken = info.Login?.AccessToken;
            refreshToken = info.Login?.RefreshToken;
            idToken = info.Login?.IdToken;
            userName = info.Login?.UserName;
            cognitoSettings = info.Login?.CognitoSettings;

            sensorsApi = info.SensorsApi;
            batApi = info.BatApi;

            // UpdateApiInfo reads .Value of both addresses, so a null BatApi or SensorsApi throws
            // here before any request is made.
            UpdateApiInfo();
            // Without a refresh token the wrapper returns false without any request; a 401 that
            // survives the retry clears both tokens before the event below reports them.
            var result = await ConcurentAuthorizedFuncAsync(SyncTerminalAsync);
            // Raised whatever the result, so the stored connection and the listeners see the state
            // left by this login attempt.
            OnConnectivityStatusChanged();

            return result;
        }

        private void UpdateApiInfo()
        {
            // Statistics go to the sensors address, while devices and locations share the bat
            // address.
            statsApi.Configuration.BasePath = sensorsApi.Value;
            statsApi.Configuration.AccessToken = accessToken;
            statsApi.Configuration.Timeout = ApiResponseTimeout;

            deviceApi.Configuration.BasePath = batApi.Value;
            deviceApi.Configuration.AccessToken = accessToken;
            deviceApi.Configuration.Timeout = ApiResponseTimeout;

            locationApi.Configuration.BasePath = batApi.Value;
            locationApi.Configuration.AccessToken = accessToken;
            locationApi.Configuration.Timeout = ApiResponseTimeout;
        }

        /// <summary>
        /// A null sample throws inside the wrapped function and comes back as false, like every
        /// other failure.
        /// </summary>
        public async Task<bool> SyncStatisticAsync(StatisticSample sample)
        {
            return await ConcurentAuthorizedFuncAsync(async () =>
            {
                if (sample == null)
                    throw new ArgumentNullException(@"StatisticSample cannot be null");

                // Example: a sample whose SensorUid maps to null, such as from a device whose add
                // failed, is dropped with a warning instead of being sent.
                if (!deviceMapping.TryGetValue(sample.SensorUid, out var guid) || !guid.HasValue)
                {
                    logger.Warn("Data from not synchronized device (device is not exist in Cloud): " + sample.SensorUid);
                    return false;
                }

                return await SyncStatisticInternalAsync(guid.Value, sample);
            });
        }

        private async Task<bool> SyncStatisticInternalAsync(Guid guid, StatisticSample sample)
        {
            logger.Debug("Web API: Start sync statistics");
            // sample.Map builds the request body with the cloud ID passed in as guid.
            var apiResponse = await statsApi.StatsPostAsyncWithHttpInfo(sample.Map(guid));

            if (apiResponse.Data)
            {
                logger.Info("Sync statistics for: '" + sample.SensorUid + "' done.");
                return true;
            }

            // Thrown rather than returned so the wrapper logs the status; the caller still gets
            // false.
            throw new InvalidOperationException($"Sync statistics for: '{sample.SensorUid}' was failed. Status code : {apiResponse.StatusCode}/{apiResponse.StatusMessage}");
        }

        /// <summary>
        /// Makes sure the cloud knows this machine as a terminal: a 200 on a GET by hardware ID is
        /// enough, and a 404 leads to creating it.
        /// </summary>
        private async Task<bool> SyncTerminalAsync()
        {
            try
            {
                logger.Debug("Start Sync Terminal routine");
                var apiResponse = await deviceApi.DeviceGetWithHttpInfoAsync(hwId);

                if (apiResponse.StatusCode == (int)HttpStatusCode.OK)
                    return true;

                logger.Error($"Sync Terminal ({hwId}) failed: {apiResponse.StatusCode}/{apiResponse.StatusMessage}");
            }
            catch (Exception e)
            {
                if (e is ApiException apiException)
                {
                    switch (apiException.ErrorCode)
                    {
                        // Rethrown so AuthorizedActionAsync can refresh the token and retry, or
                        // clear the tokens if the retry also gets 401.
                        case (int)HttpStatusCode.Unauthorized:
                            throw;
                        case (int)HttpStatusCode.NotFound:
                            // An exception from the creation leaves this catch block and reaches
                            // the wrapper instead of being logged here.
                            await CreateTerminalAsync(hwId);
                            return true;
                    }
                }

                // Other status codes and non-API exceptions end in false without a retry.
                logger.Error(e, $"Sync Terminal ({hwId}) exception");
            }

            return false;
        }

        /// <summary>
        /// Registers the terminal with no parent and no location; any status but 201 Created
        /// becomes an exception, which is logged and rethrown to SyncTerminalAsync's caller.
        /// </summary>
        private async Task CreateTerminalAsync(Guid id)
        {
            try
            {
                logger.Info("Start create terminal");
                var terminal = new DeviceCreate
                {
                    Id = id,
                    Type = DeviceType.Terminal,
                    Name = GetPcNameOrDefault(),
                    ParentId = null,
                    LocationId = null
                };

                var apiResponse = await deviceApi.DevicePostWithHttpInfoAsync(terminal);
                if (apiResponse.StatusCode == (int)HttpStatusCode.Created)
                {
                    logger.Info("Web API: Terminal was created");
                    return;
                }

                throw new InvalidOperationException($"Create terminal ({id}) failed: {apiResponse.StatusCode}/{apiResponse.StatusMessage}");

            }
            catch (Exception)
            {
                logger.Info("Create terminal failed");
                throw;
            }
        }

        /// <summary>
        /// Falls back to the hardware ID string when the machine name is empty or cannot be read,
        /// so the terminal always gets a non-empty name.
        /// </summary>
        private string GetPcNameOrDefault()
        {
            try
            {
                var result = Environment.MachineName;
                logger.Debug($"PC name was read: '{result}'");

                if (string.IsNullOrEmpty(result))
                    result = hwId.ToString();

                return result;
            }
            catch (Exception e)
            {
                logger.Info(e, "Cannot get PC name");
                return hwId.ToString();
            }
        }

        private async Task RefreshTokensAsync()
        {
            logger.Debug("Trying to refresh access token");

            // Only the access and ID tokens are replaced from the result; the refresh token is
            // kept as it is.
            var oldTokens = await CognitoService.Oauth2RefreshTokensAsync(cognitoSettings, refreshToken);

            // An empty result leaves every token unchanged and raises no event, so the next call
            // runs with the old access token.
            if (!oldTokens.Any())
            {
                logger.Warn("Failed to refresh access token");
                return;
            }

            accessToken = TokenHelper.ParseToken(oldTokens, TokenHelper.AccessTokenKey);
            idToken = TokenHelper.ParseToken(oldTokens, TokenHelper.IdTokenKey);

            logger.Debug("Refreshing access token was successful");
            // The new token must reach the API clients before the retry in AuthorizedActionAsync,
            // and the event lets the settings store and listeners pick it up.
            UpdateApiInfo();
            OnConnectivityStatusChanged();
        }
        /// <summary>
        /// Returns default (false for bool, null for the location list) when there is no refresh
        /// token or on any exception, so no cloud exception reaches the callers.
        /// </summary>
        private async Task<T> ConcurentAuthorizedFuncAsync<T>(Func<Task<T>> func)
        {
            try
            {
                // The wait and the wrapped call share one try, so the finally releases the
                // semaphore on every path out of the call.
                await semaphore.WaitAsync();
                return await AuthorizedActionAsync(func);
            }
            catch (ApiException e)
            {
                logger.Info(e, $"API Exception: {e.ErrorCode}");
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            finally
            {
                semaphore.Release();
            }

            return default;
        }

        /// <summary>
        /// Does nothing without a refresh token; it refreshes first when the access token is empty,
        /// and after a 401 it refreshes once and calls the function a second time.
        /// </summary>
        private async Task<T> AuthorizedActionAsync<T>(Func<Task<T>> function)
        {
            if (string.IsNullOrEmpty(refreshToken))
                return default;

            try
            {
                if (string.IsNullOrEmpty(accessToken))
                    await RefreshTokensAsync();

                try
                {
                    return await function?.Invoke();
                }
                catch (ApiException e)
                {
                    // Only the first call is retried; a 401 from the second call falls through to
                    // the outer catch below.
                    if (e.ErrorCode == (int)HttpStatusCode.Unauthorized)
                    {
                        await RefreshTokensAsync();

                        return await function?.Invoke();
                    }

                    throw;
                }
            }
            catch (ApiException e)
            {
                // Reached by a 401 from the retry or from the refresh path; both tokens are
                // cleared, so ConnectionInfo turns Unauthorized and later calls return default
                // until a new login.
                if (e.ErrorCode == (int)HttpStatusCode.Unauthorized)
                {
                    logger.Warn(e, "Unauthorized exception, tokens are deleted");
                    accessToken = null;
                    refreshToken = null;
                }

                throw;
            }
        }

        //must be invoked always from semaphore locking scope
        protected virtual void OnConnectivityStatusChanged()
        {
            // ConnectionInfo is read once so the saved settings and the event carry the same
            // snapshot.
            var webApiConnectionInfo = ConnectionInfo;
            settingsManager.SaveConnection(webApiConnectionInfo);
            ConnectivityStatusChanged?.Invoke(this, webApiConnectionInfo);
        }

        public async Task<bool> AddDeviceAsync(EndpointDevice device)
        {
            return await ConcurentAuthorizedFuncAsync(async () =>
            {
                // When the UID is already mapped, the mapped cloud ID replaces whatever Id the
                // device carried.
                if (deviceMapping.TryGetValue(device.Uid, out var guid) && guid.HasValue)
                    device.Id = guid;

                // An ID that still exists in the cloud counts as success, with no post and no
                // settings change.
                if (device.Id.HasValue && await ExistDeviceAsync(device.Id.Value))
                    return true;

                // A device with no ID, or whose cloud entry is gone, is posted as new and receives
                // a fresh ID.
                if (!await AddDeviceInternalAsync(device))
                    return false;

                // Runs only after a successful post, when AddDeviceInternalAsync has set device.Id
                // to the cloud's ID.
                UpdateSettings(device);

                return true;
            });
        }

        private void UpdateSettings(EndpointDevice device)
        {
            // A failed settings update is only logged; the map below is still updated, so
            // statistics for the device start to be sent.
            if (!settingsManager.UpdateDevice(device.Uid, null, DateTime.Now, device.Id))
            {
                logger.Debug("Update device settings for: '" + device.Uid + "' failed.");
            }

            // Both the add and the update branch store device.Id, so a repeated UID simply
            // overwrites the earlier ID.
            deviceMapping.AddOrUpdate(device.Uid, device.Id, (k, v) => device.Id);
        }

        /// <summary>
        /// A 200 means present; any other returned status, or a 404, means absent; other API errors
        /// such as 401 are rethrown to drive the token refresh.
        /// </summary>
        private async Task<bool> ExistDeviceAsync(Guid id)
        {
            try
            {
                var apiResponse = await deviceApi.DeviceGetWithHttpInfoAsync(id);

                logger.Debug($"Exist device with ID: '{id}': {apiResponse.StatusCode}");

                return apiResponse.StatusCode == (int)HttpStatusCode.OK;
            }
            catch (ApiException e)
            {
                if (e.ErrorCode == (int)HttpStatusCode.NotFound)
                {
                    logger.Debug($"Device with ID: '{id}' doesn't exist.");
                    return false;
                }
                throw;
            }
        }

        private async Task<bool> AddDeviceInternalAsync(EndpointDevice device)
        {
            try
            {
                logger.Debug("Start Add device: " + device.Uid);

                // A location is required before posting; a device without one is refused here
                // without a request.
                if (!device.LocationId.HasValue)
                {
                    logger.Error("Cannot add device without Location!");
                    return false;
                }

                //Add device
                var apiResponse = await deviceApi.DevicePostWithHttpInfoAsync(device);

                if (apiResponse.StatusCode == (int)HttpStatusCode.Created)
                {
                    // The cloud assigns the ID; copying it into the device lets UpdateSettings
                    // store it.
                    device.Id = apiResponse.Data.Id;
                    logger.Info($"Web API: Device: '{device.Uid}' was added. Received GUID: {device.Id}");
                    return true;
                }

                logger.Warn($"Add device failed. Response: {apiResponse.StatusCode}/{apiResponse.StatusMessage}");
            }
            catch (ApiException e)
            {
                // A 401 is rethrown for the token refresh; other API errors end in false.
                if (e.ErrorCode == (int)HttpStatusCode.Unauthorized)
                    throw;

                logger.Warn($"Add device failed. Response: {e.ErrorCode}/{e.ErrorContent}");
            }

            return false;
        }

        public async Task<bool> DeleteDeviceAsync(string deviceUid)
        {
            // The map is checked before the semaphore is taken; an unknown UID or a null ID
            // returns false with no request.
            if (!deviceMapping.TryGetValue(deviceUid, out var guid) || guid == null)
            {
                logger.Warn("Deleting of unknown device: '" + deviceUid + "'");
                return false;
            }

            return await ConcurentAuthorizedFuncAsync(() => DeleteDeviceInternalAsync(guid.Value));
        }

        private async Task<bool> DeleteDeviceInternalAsync(Guid id)
        {
            // The device must already be gone from the stored device settings; if it is still
            // there, the call returns true without contacting the cloud.
            if (!IsDeviceDeleted(id))
            {
                //should not happen
                logger.Warn($"Delete device - device ID:{id} is not deleted from DeviceSettings.");
                return true;
            }

            try
            {
                var apiResponse = await deviceApi.DeviceDeleteWithHttpInfoAsync(id);

                if (apiResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    logger.Info($"Web API: Device: '{id}' was deleted");
                    return true;
                }

                logger.Warn($"Delete device unexpected response. Status code: {apiResponse.StatusCode}/{apiResponse.StatusMessage}");
                return false;
            }
            catch (ApiException e)
            {
                // A device the cloud no longer has counts as deleted.
                if (e.ErrorCode == (int)HttpStatusCode.NotFound)
                {
                    logger.Warn("Delete device - device not found.");
                    return true;
                }

                throw;
            }
        }

        /// <summary>
        /// Loads the stored devices and searches the devices of every Ethernet source for the ID; a
        /// null source list counts as deleted.
        /// </summary>
        private bool IsDeviceDeleted(Guid id)
        {
            var devices = settingsManager.LoadDevices(true).EthernetSources;
            return devices?.SelectMany(s => s.Devices).FirstOrDefault(f => f.Guid == id) == null;
        }

        public async Task<bool> UpdateDeviceAsync(EndpointDevice device)
        {
            if (!deviceMapping.TryGetValue(device.Uid, out var guid) || guid == null)
            {
                logger.Warn("Updating of unknown device: '" + device.Uid + "'");
                return false;
            }
            // The mapped cloud ID replaces whatever Id the caller set.
            device.Id = guid;

            return await ConcurentAuthorizedFuncAsync(() => UpdateDeviceInternalAsync(device));
        }

        private async Task<bool> UpdateDeviceInternalAsync(EndpointDevice device)
        {
            // An update never creates a device; a missing cloud entry gives false.
            if (!await ExistDeviceAsync(device.Id.Value))
            {
                logger.Error($"Cannot update not existing device '{device.Id}/{device.Name}'. It wasn't exist in Cloud!");
                return false;
            }

            // Only the ID, name and parent are sent; ParentId.Value needs a parent, which
            // MapDevice sets to this machine's hardware ID.
            var apiResponse = await deviceApi.DeviceSynchronizePutWithHttpInfoAsync(device.Id.Value, new DeviceSync
            {
                Id = device.Id,
                Name = device.Name,
                ParentId = device.ParentId.Value
            });

            if (apiResponse.StatusCode == (int)HttpStatusCode.OK)
            {
                logger.Info("Web API: Device: '" + device.Uid + "' was updated");
                return true;
            }

            logger.Warn($"Update device unexpected response: {apiResponse.StatusCode}/{apiResponse.StatusMessage}");
            return false;
        }

        /// <summary>
        /// Null means no login or a failure, while an empty list means an unexpected status from
        /// the service.
        /// </summary>
        public async Task<IEnumerable<Location>> GetLocationsAsync()
        {
            return await ConcurentAuthorizedFuncAsync(() => GetLocationsInternalAsync());
        }

        public async Task<IEnumerable<Location>> GetLocationsInternalAsync()
        {
            try
            {
                // Queries locations with the fixed argument "farm".
                var apiResponse = await locationApi.LocationGetWithHttpInfoAsync("farm");

                if (apiResponse.StatusCode == (int)HttpStatusCode.OK)
                {
                    logger.Info($"Get locations: '{apiResponse.Data.Count()}' were found");
                    return apiResponse.Data;
                }

                logger.Warn($"Get locations unexpected response. Status code: {apiResponse.StatusCode}/{apiResponse.StatusMessage}");
                // Any status other than 200 gives an empty list instead of an error.
                return new List<Location>();
            }
            catch (ApiException e)
            {
                logger.Warn(e, "Get locations exception");
                // Rethrown so a 401 can trigger the token refresh; the wrapper turns other errors
                // into null.
                throw;
            }
        }
    }
}
