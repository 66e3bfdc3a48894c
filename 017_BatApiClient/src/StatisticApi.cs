/*
 * Reads daily statistics from the statistic endpoints: either the full history for one device or
 * flock, or the latest entries for a list of devices or flocks. Each operation has plain and
 * WithHttpInfo sync forms, which block on the WithHttpInfoAsync method, and an async form that
 * returns only Data. The WithHttpInfoAsync methods call InitParameters, add a path id or a
 * serialized id list, attach OAuth2 authentication and send with MakeRequestAsync. They parse the
 * Data of the ApiResponse envelope as a DailyStatistic sequence.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bat.Api.Client.Definitions;
using Bat.Api.Models;
using Api.Common;
using Api.Common.Properties;
using RestSharp;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System;
using System.Collections;
using System.Globalization;



namespace Bat.Api.Client
{
    /// <summary>
    /// Paths are written inline instead of as constants, and each placeholder matches the key added
    /// to PathParameters.
    /// </summary>
    public class StatisticApi : CommonApi, IStatisticApi
    {

        /// <summary>
        /// The base address is passed straight to CommonApi.
        /// </summary>
        public StatisticApi(string basePath) : base(basePath)
        {
        }

        /// <summary>
        /// When called with no argument, null is handed on to CommonApi.
        /// </summary>
        public StatisticApi(Configuration configuration = null) : base(configuration)
        {
        }

        public IEnumerable<DailyStatistic> StatisticGetAllByDevice(Guid deviceId)
        {
            return StatisticGetAllByDeviceWithHttpInfo(deviceId).Data;
        }

        public ApiResponse<IEnumerable<DailyStatistic>> StatisticGetAllByDeviceWithHttpInfo(Guid deviceId)
        {
            // Blocks the calling thread until the request completes; GetAwaiter().GetResult()
            // rethrows the original exception unwrapped.
            return StatisticGetAllByDeviceWithHttpInfoAsync(deviceId).GetAwaiter().GetResult();
        }

        public async Task<IEnumerable<DailyStatistic>> StatisticGetAllByDeviceAsync(Guid deviceId)
        {
            var response = await StatisticGetAllByDeviceWithHttpInfoAsync(deviceId);
            return response.Data;
        }

        public async Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetAllByDeviceWithHttpInfoAsync(Guid deviceId)
        {
            InitParameters();

            // Stored under "deviceId" so it fills the {deviceId} placeholder of the template sent
            // below.
            PathParameters.Add("deviceId", Configuration.ApiClient.ParameterToString(deviceId)); // path parameter
            AddOAuth2Authentication();

            var response = await MakeRequestAsync("/statistic/allByDevice/{deviceId}", Method.GET, nameof(StatisticGetAllByDevice));

            // The envelope is read first, and then its Data is stringified and parsed again as a
            // DailyStatistic sequence. The count and order of entries come from the server reply.
            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            return new ApiResponse<IEnumerable<Bat.Api.Models.DailyStatistic>>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<IEnumerable<DailyStatistic>>(json.Data.ToString()));
        }

        public IEnumerable<DailyStatistic> StatisticGetAllByFlock(Guid flockId)
        {
            return StatisticGetAllByFlockWithHttpInfo(flockId).Data;
        }

        public ApiResponse<IEnumerable<DailyStatistic>> StatisticGetAllByFlockWithHttpInfo(Guid flockId)
        {
            return StatisticGetAllByFlockWithHttpInfoAsync(flockId).GetAwaiter().GetResult();
        }

        public async Task<IEnumerable<DailyStatistic>> StatisticGetAllByFlockAsync(Guid flockId)
        {
            var response = await StatisticGetAllByFlockWithHttpInfoAsync(flockId);
            return response.Data;
        }

        public async Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetAllByFlockWithHttpInfoAsync(Guid flockId)
        {
            InitParameters();

            // Stored under "flockId" to fill the {flockId} placeholder of the allByFlock template.
            PathParameters.Add("flockId", Configuration.ApiClient.ParameterToString(flockId)); // path parameter
            AddOAuth2Authentication();

            var response = await MakeRequestAsync("/statistic/allByFlock/{flockId}", Method.GET, nameof(StatisticGetAllByFlock));

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            return new ApiResponse<IEnumerable<Bat.Api.Models.DailyStatistic>>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<IEnumerable<DailyStatistic>>(json.Data.ToString()));
        }

        public IEnumerable<DailyStatistic> StatisticGetLastByDevice(List<Guid> deviceIds)
        {
            return StatisticGetLastByDeviceWithHttpInfo(deviceIds).Data;
        }

        public ApiResponse<IEnumerable<DailyStatistic>> StatisticGetLastByDeviceWithHttpInfo(List<Guid> deviceIds)
        {
            return StatisticGetLastByDeviceWithHttpInfoAsync(deviceIds).GetAwaiter().GetResult();
        }

        public async Task<IEnumerable<DailyStatistic>> StatisticGetLastByDeviceAsync(List<Guid> deviceIds)
        {
            var response = await StatisticGetLastByDeviceWithHttpInfoAsync(deviceIds);
            return response.Data;
        }

        public async Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetLastByDeviceWithHttpInfoAsync(List<Guid> deviceIds)
        {
            // verify the required parameter 'deviceIds' is set
            if (deviceIds == null)
            {
                // Only null is rejected here; an empty list passes this check and is sent.
                throw new ApiException(BaseApi.BadRequestCode, string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.MissingRequiredParameter,
                    "deviceIds", nameof(StatisticApi), nameof(StatisticGetLastByDevice)));
            }
            InitParameters();

            object postBody = deviceIds;
            // For a List<Guid> this test is true, so the payload is always what
            // ApiClient.Serialize returns.
            if (deviceIds.GetType() != typeof(byte[]))
            {
                postBody = ApiClient.Serialize(deviceIds); //http body (model) parameter
            }
            AddOAuth2Authentication();

            // The ids travel only in the body argument, and no path parameter is set for this
            // endpoint.
            var response = await MakeRequestAsync("/statistic/lastByDevice", Method.GET, nameof(StatisticGetLastByDevice), postBody);

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            return new ApiResponse<IEnumerable<Bat.Api.Models.DailyStatistic>>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<IEnumerable<DailyStatistic>>(json.Data.ToString()));
        }

        public IEnumerable<DailyStatistic> StatisticGetLastByFlock(List<Guid> flockIds)
        {
            return StatisticGetLastByFlockWithHttpInfo(flockIds).Data;
        }

        public ApiResponse<IEnumerable<DailyStatistic>> StatisticGetLastByFlockWithHttpInfo(List<Guid> flockIds)
        {
            return StatisticGetLastByFlockWithHttpInfoAsync(flockIds).GetAwaiter().GetResult();
        }

        public async Task<IEnumerable<DailyStatistic>> StatisticGetLastByFlockAsync(List<Guid> flockIds)
        {
            var response = await StatisticGetLastByFlockWithHttpInfoAsync(flockIds);
            return response.Data;
        }

        public async Task<ApiResponse<IEnumerable<DailyStatistic>>> StatisticGetLastByFlockWithHttpInfoAsync(List<Guid> flockIds)
        {
            // verify the required parameter 'flockIds' is set
            if (flockIds == null)
            {
                // Rejects a null list before any parameter setup, using the same message format as
                // the device variant.
                throw new ApiException(BaseApi.BadRequestCode, string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.MissingRequiredParameter,
                    "flockIds", nameof(StatisticApi), nameof(StatisticGetLastByFlock)));
            }
            InitParameters();

            object postBody = flockIds;
            // A List<Guid> is never a byte array, so the ids are always serialized before sending.
            if (flockIds.GetType() != typeof(byte[]))
            {
                postBody = ApiClient.Serialize(flockIds); //http body (model) parameter
            }
            AddOAuth2Authentication();

            // As with lastByDevice, the id list is the request body and the path has no
            // placeholder.
            var response = await MakeRequestAsync("/statistic/lastByFlock", Method.GET, nameof(StatisticGetLastByFlock), postBody);

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Header values are reduced to strings; duplicate header names would make ToDictionary
            // throw.
            return new ApiResponse<IEnumerable<Bat.Api.Models.DailyStatistic>>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<IEnumerable<DailyStatistic>>(json.Data.ToString()));
        }
    }
}
