using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Api.Common;
using Newtonsoft.Json;
using Sensors.Api.Models;

namespace Sensors.Api.Client
{
    /// <summary>
    /// The heartbeat call of the sensors API: POST {basePath}/heartbeat with the user's info as JSON.
    /// </summary>
    public class HeartbeatApi
    {
        private readonly string basePath;

        public HeartbeatApi(string basePath)
        {
            // Fails at construction rather than at the first call.
            this.basePath = basePath ?? throw new ArgumentNullException(nameof(basePath));
        }

        public Configuration Configuration { get; } = new Configuration();

        public async Task<ApiResponse<object>> HeartbeatPostAsyncWithHttpInfo(UserInfo userInfo)
        {
            // A new HttpClient per call; Timeout is Configuration's milliseconds, 100000 by
            // default, i.e. 100 s.
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(Configuration.Timeout) })
            using (var content = new StringContent(JsonConvert.SerializeObject(userInfo), Encoding.UTF8, "application/json"))
            using (var response = await client.PostAsync(basePath.TrimEnd('/') + "/heartbeat", content).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var headers = response.Headers.Concat(response.Content.Headers)
                    .ToDictionary(h => h.Key, h => string.Join(",", h.Value));
                // Every status is returned, error ones included, without throwing; an empty body
                // gives null Data, else untyped JSON.
                return new ApiResponse<object>((int)response.StatusCode, response.ReasonPhrase, headers,
                    string.IsNullOrEmpty(body) ? null : JsonConvert.DeserializeObject(body));
            }
        }
    }
}
