using System.Collections.Generic;
using System.Threading.Tasks;
using Bat.Api.Models;
using Communication.Contract.Wcf.DataContracts;
using Syvilin.Bat.Common.Sample.Statistics;
using Location = Bat.Api.Models.Location;

namespace Repository.Web.WebApi
{
    public interface IWebApi
    {
        /// <summary>
        ///     Access info to external device.
        /// </summary>
        WebApiConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// Raised with the current connection info whenever connectivity changes.
        /// </summary>
        event System.EventHandler<WebApiConnectionInfo> ConnectivityStatusChanged;

        /// <summary>
        ///     Login to the WebApi.
        /// </summary>
        /// <param name="info">Credentials and base url</param>
        Task<bool> LoginAsync(WebApiConnectionInfo info);


        /// <summary>
        ///     Send statistic to sensors api.
        /// </summary>
        /// <param name="sample">Sample</param>
        Task<bool> SyncStatisticAsync(StatisticSample sample);

        /// <summary>
        /// Device add, delete and update report success as a bool.
        /// </summary>
        Task<bool> AddDeviceAsync(Model.EndpointDevice device);
        Task<bool> DeleteDeviceAsync(string deviceUid);
        Task<bool> UpdateDeviceAsync(Model.EndpointDevice device);
        Task<IEnumerable<Location>> GetLocationsAsync();
    }
}
