using System.Linq;
using System.Threading.Tasks;
using Api.Common;
using RestSharp;
using Sensors.Api.Models;

namespace Sensors.Api.Client
{
    /// <summary>
    /// The statistics upload of the sensors API: POST {basePath}/stats with the statistics as JSON (OAuth2).
    /// </summary>
    public class StatsApi : BaseApi
    {
        public StatsApi(Configuration configuration = null)
            : base(configuration)
        {
        }

        /// <summary>
        /// Data is true when the server took the statistics (a 2xx answer); an error answer throws ApiException.
        /// </summary>
        public async Task<ApiResponse<bool>> StatsPostAsyncWithHttpInfo(StatisticBody body)
        {
            InitParameters();
            AddOAuth2Authentication();
            var response = await MakeRequestAsync("/stats", Method.POST, "StatsPost", ApiClient.Serialize(body)).ConfigureAwait(false);
            return new ApiResponse<bool>((int)response.StatusCode, response.StatusDescription,
                response.Headers.ToDictionary(h => h.Name, h => h.Value?.ToString()), response.IsSuccessful);
        }
    }
}
