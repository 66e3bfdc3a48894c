using Api.Common;
using Bat.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bat.Api.Client.Definitions
{
    /// <summary>
    /// Calls on daily statistics of devices and flocks; each in a sync, WithHttpInfo, Async and WithHttpInfoAsync form.
    /// </summary>
    public interface IStatisticApi
    {
        /// <summary>
        /// Every daily statistic of one device, not just the latest.
        /// </summary>
        IEnumerable<DailyStatistic> StatisticGetAllByDevice(Guid deviceId);
        ApiResponse<IEnumerable<DailyStatistic>> StatisticGetAllByDeviceWithHttpInfo(Guid deviceId);
        Task<IEnumerable<DailyStatistic>> StatisticGetAllByDeviceAsync(Guid deviceId);
        Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetAllByDeviceWithHttpInfoAsync(Guid deviceId);
        /// <summary>
        /// Every daily statistic of one flock.
        /// </summary>
        IEnumerable<DailyStatistic> StatisticGetAllByFlock(Guid flockId);
        ApiResponse<IEnumerable<DailyStatistic>> StatisticGetAllByFlockWithHttpInfo(Guid flockId);
        Task<IEnumerable<DailyStatistic>> StatisticGetAllByFlockAsync(Guid flockId);
        Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetAllByFlockWithHttpInfoAsync(Guid flockId);
        /// <summary>
        /// Takes a list of ids, so one call fetches the last statistic of many devices.
        /// </summary>
        IEnumerable<DailyStatistic> StatisticGetLastByDevice(List<Guid> deviceIds);
        ApiResponse<IEnumerable<DailyStatistic>> StatisticGetLastByDeviceWithHttpInfo(List<Guid> deviceIds);
        Task<IEnumerable<DailyStatistic>> StatisticGetLastByDeviceAsync(List<Guid> deviceIds);
        Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetLastByDeviceWithHttpInfoAsync(List<Guid> deviceIds);
        /// <summary>
        /// Takes a list of ids, so one call fetches the last statistic of many flocks.
        /// </summary>
        IEnumerable<DailyStatistic> StatisticGetLastByFlock(List<Guid> flockIds);
        ApiResponse<IEnumerable<DailyStatistic>> StatisticGetLastByFlockWithHttpInfo(List<Guid> flockIds);
        Task<IEnumerable<DailyStatistic>> StatisticGetLastByFlockAsync(List<Guid> flockIds);
        Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetLastByFlockWithHttpInfoAsync(List<Guid> flockIds);
    }
}
