using Api.Common;
using Api.Common.Helpers;
using Bat.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on devices and their synchronization; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface IDeviceApi
    {
        Device DeviceGet(Guid deviceId, string expand = null);
        ApiResponse<Device> DeviceGetWithHttpInfo(Guid deviceId, string expand = null);
        Task<Device> DeviceGetAsync(Guid deviceId, string expand = null);
        Task<ApiResponse<Device>> DeviceGetWithHttpInfoAsync(Guid deviceId, string expand = null);
        /// <summary>
        /// The list form takes QueryParams instead of expand; DeviceGet() or DeviceGet(null) picks
        /// it, since the single-device form needs a Guid.
        /// </summary>
        IEnumerable<Device> DeviceGet(QueryParams queryParams = null);
        ApiResponse<IEnumerable<Device>> DeviceGetWithHttpInfo(QueryParams queryParams = null);
        Task<IEnumerable<Device>> DeviceGetAsync(QueryParams queryParams = null);
        Task<ApiResponse<IEnumerable<Device>>> DeviceGetWithHttpInfoAsync(QueryParams queryParams = null);
        /// <summary>
        /// Creating takes a DeviceCreate and returns the Device the service stored.
        /// </summary>
        Device DevicePost(DeviceCreate body);
        ApiResponse<Device> DevicePostWithHttpInfo(DeviceCreate body);
        Task<Device> DevicePostAsync(DeviceCreate body);
        Task<ApiResponse<Device>> DevicePostWithHttpInfoAsync(DeviceCreate body);
        /// <summary>
        /// Updating names the device by deviceId, passed apart from the body.
        /// </summary>
        Device DevicePut(Guid deviceId, Device body);
        ApiResponse<Device> DevicePutWithHttpInfo(Guid deviceId, Device body);
        Task<Device> DevicePutAsync(Guid deviceId, Device body);
        Task<ApiResponse<Device>> DevicePutWithHttpInfoAsync(Guid deviceId, Device body);
        /// <summary>
        /// Deleting returns a bool instead of the removed device.
        /// </summary>
        bool DeviceDelete(Guid deviceId);
        ApiResponse<bool> DeviceDeleteWithHttpInfo(Guid deviceId);
        Task<bool> DeviceDeleteAsync(Guid deviceId);
        Task<ApiResponse<bool>> DeviceDeleteWithHttpInfoAsync(Guid deviceId);
        /// <summary>
        /// Sends a DeviceSync for one device and gets a DeviceSync back.
        /// </summary>
        DeviceSync DeviceSynchronizePut(Guid deviceId, DeviceSync body);
        ApiResponse<DeviceSync> DeviceSynchronizePutWithHttpInfo(Guid deviceId, DeviceSync body);
        Task<DeviceSync> DeviceSynchronizePutAsync(Guid deviceId, DeviceSync body);
        Task<ApiResponse<DeviceSync>> DeviceSynchronizePutWithHttpInfoAsync(Guid deviceId, DeviceSync body);
    }
}
