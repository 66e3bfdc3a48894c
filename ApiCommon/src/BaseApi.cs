using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Api.Common.Helpers;
using RestSharp;

namespace Api.Common
{
    /// <summary>
    /// Base of the API classes: collects one call's parameters and sends it; an error answer becomes the
    /// exception <see cref="ExceptionFactory"/> makes of it.
    /// </summary>
    public abstract class BaseApi
    {
        public const int OkCode = 200;
        public const int BadRequestCode = 400;

        protected BaseApi(string basePath)
            : this(new Configuration { BasePath = basePath })
        {
        }

        protected BaseApi(Configuration configuration)
        {
            // A null configuration shares the static Default, and with it Default's base path and
            // token.
            Configuration = configuration ?? Configuration.Default;
            // Replaceable; set to null, every answer is returned, error or not.
            ExceptionFactory = DefaultExceptionFactory;
        }

        public Configuration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory { get; set; }

        /// <summary>
        /// Resolved on each use, so swapping Configuration also swaps the client.
        /// </summary>
        protected ApiClient ApiClient => Configuration.ApiClient;

        /// <summary>
        /// Content type of a request body; kept across <see cref="InitParameters"/>.
        /// </summary>
        protected string HttpContentType { get; set; } = "application/json";

        /// <summary>
        /// These collections are shared by every call on this instance, so an instance serves one
        /// call at a time.
        /// </summary>
        protected Dictionary<string, string> PathParameters { get; } = new Dictionary<string, string>();

        /// <summary>
        /// A list, so one name may appear more than once.
        /// </summary>
        protected List<KeyValuePair<string, string>> QueryParameters { get; } = new List<KeyValuePair<string, string>>();

        protected Dictionary<string, string> HeaderParameters { get; } = new Dictionary<string, string>();

        protected Dictionary<string, FileParameter> FileParameters { get; } = new Dictionary<string, FileParameter>();

        public string GetBasePath()
        {
            return Configuration.BasePath;
        }

        /// <summary>
        /// Starts a call: drops the parameters of the one before.
        /// </summary>
        protected void InitParameters()
        {
            PathParameters.Clear();
            QueryParameters.Clear();
            HeaderParameters.Clear();
            FileParameters.Clear();
            // Set again after the clear so every call asks for JSON; HttpContentType is left as it
            // is.
            HeaderParameters["Accept"] = "application/json";
        }

        protected void AddOAuth2Authentication()
        {
            // Without a token the header is left out and the call goes out without Authorization.
            if (!string.IsNullOrEmpty(Configuration.AccessToken))
            {
                HeaderParameters["Authorization"] = "Bearer " + Configuration.AccessToken;
            }
        }

        protected void AddExpandParameter(string expand)
        {
            // Null adds nothing; an empty string still adds "expand=".
            if (expand != null)
            {
                QueryParameters.Add(new KeyValuePair<string, string>("expand", expand));
            }
        }

        protected void AddQueryParameters(QueryParams queryParams)
        {
            if (queryParams != null)
            {
                // Names are unique within queryParams but may repeat ones already added.
                QueryParameters.AddRange(queryParams);
            }
        }

        protected async Task<IRestResponse> MakeRequestAsync(string path, Method method, string operationName, object postBody = null)
        {
            var request = new RestRequest(path, method);
            foreach (var parameter in PathParameters)
            {
                request.AddUrlSegment(parameter.Key, parameter.Value);
            }

            foreach (var parameter in QueryParameters)
            {
                request.AddQueryParameter(parameter.Key, parameter.Value);
            }

            foreach (var parameter in HeaderParameters)
            {
                request.AddHeader(parameter.Key, parameter.Value);
            }

            foreach (var file in FileParameters.Values)
            {
                request.Files.Add(file);
            }

            // Null sends no body; callers pass text already serialized, e.g. by
            // ApiClient.Serialize.
            if (postBody != null)
            {
                // RestSharp takes the body's content type from the parameter name.
                request.AddParameter(HttpContentType, postBody, ParameterType.RequestBody);
            }

            var response = await ApiClient.ExecuteAsync(request).ConfigureAwait(false);
            // Every answer passes through the factory, so an error answer throws here and the
            // caller never receives it.
            var exception = ExceptionFactory?.Invoke(operationName, response);
            if (exception != null)
            {
                throw exception;
            }

            return response;
        }

        private static Exception DefaultExceptionFactory(string methodName, IRestResponse response)
        {
            var status = (int)response.StatusCode;
            if (status >= 400)
            {
                return new ApiException(status, $"Error calling {methodName}: {response.Content}", response.Content);
            }

            // Status 0 means no HTTP answer came, with the reason in ErrorMessage; 1xx to 3xx give
            // null and count as success.
            return status == 0 ? new ApiException(status, $"Error calling {methodName}: {response.ErrorMessage}", response.ErrorMessage) : null;
        }
    }
}
