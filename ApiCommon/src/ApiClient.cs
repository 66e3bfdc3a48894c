using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;

namespace Api.Common
{
    /// <summary>
    /// Sends the requests of one <see cref="Configuration"/> and turns values into what travels on the wire.
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// DateParseHandling.None keeps a date-like string read into a string property exactly as
        /// the server wrote it, offset included.
        /// </summary>
        private static readonly JsonSerializerSettings deserializerSettings =
            new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private readonly Configuration configuration;

        public ApiClient(Configuration configuration)
        {
            // Settings are read on each request, so changing BasePath or Timeout later takes
            // effect on the next call.
            this.configuration = configuration;
        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Reads the answer's JSON body as <paramref name="type"/>; dates stay text until the caller's own model reads them.
        /// </summary>
        public object Deserialize(IRestResponse response, Type type)
        {
            return JsonConvert.DeserializeObject(response.Content, type, deserializerSettings);
        }

        public string ParameterToString(object obj)
        {
            // Invariant culture, so 1.5 is always sent as "1.5", never "1,5"; null gives an empty
            // string.
            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }

        public FileParameter ParameterToFile(string name, Stream stream)
        {
            using (var data = new MemoryStream())
            {
                // Reads the whole stream into memory from its current position; the caller still
                // owns and disposes stream.
                stream.CopyTo(data);
                // A FileStream sends its own file name, any other stream the parameter name.
                return FileParameter.Create(name, data.ToArray(), stream is FileStream file ? Path.GetFileName(file.Name) : name);
            }
        }

        /// <summary>
        /// JSON when the operation offers it, else the first content type offered.
        /// </summary>
        public string SelectHeaderContentType(string[] contentTypes)
        {
            // An empty array gives null.
            return contentTypes.Contains("application/json", StringComparer.OrdinalIgnoreCase) ? "application/json" : contentTypes.FirstOrDefault();
        }

        internal async Task<IRestResponse> ExecuteAsync(RestRequest request)
        {
            // A new RestClient per request; trimming '/' keeps a double slash out before the path.
            var client = new RestClient(configuration.BasePath.TrimEnd('/')) { Timeout = configuration.Timeout };
            var body = request.Parameters.FirstOrDefault(p => p.Type == ParameterType.RequestBody);
            // Only a GET carrying a body takes the HttpClient path below.
            if (request.Method != Method.GET || body == null)
            {
                return await client.ExecuteAsync(request).ConfigureAwait(false);
            }

            // RestSharp 106 drops the body of a GET; such calls (the ids of the statistic queries) go out through HttpClient.
            using (var http = new HttpClient { Timeout = TimeSpan.FromMilliseconds(configuration.Timeout) })
            using (var message = new HttpRequestMessage(HttpMethod.Get, client.BuildUri(request)))
            {
                // A RequestBody parameter holds its content type as Name, as MakeRequestAsync adds
                // it.
                message.Content = new StringContent(body.Value.ToString(), System.Text.Encoding.UTF8, body.Name);
                foreach (var header in request.Parameters.Where(p => p.Type == ParameterType.HttpHeader))
                {
                    // Without validation, so header values go out as written.
                    message.Headers.TryAddWithoutValidation(header.Name, header.Value.ToString());
                }

                // A transport failure or timeout here throws from SendAsync instead of coming back
                // as status 0.
                using (var answer = await http.SendAsync(message).ConfigureAwait(false))
                {
                    // Wrapped as a RestResponse so ExceptionFactory and callers see one type
                    // whichever way the call went.
                    var response = new RestResponse
                    {
                        Request = request,
                        ResponseStatus = ResponseStatus.Completed,
                        StatusCode = answer.StatusCode,
                        StatusDescription = answer.ReasonPhrase,
                        Content = await answer.Content.ReadAsStringAsync().ConfigureAwait(false),
                        ContentType = answer.Content.Headers.ContentType?.ToString()
                    };
                    foreach (var header in answer.Headers.Concat(answer.Content.Headers))
                    {
                        // Repeated values are joined with commas into one header.
                        response.Headers.Add(new Parameter(header.Key, string.Join(",", header.Value), ParameterType.HttpHeader));
                    }

                    return response;
                }
            }
        }
    }
}
