/*
 * Wraps the location endpoints of a REST service: fetch one location by id, fetch all locations,
 * create, update and delete. Each operation has four forms. The plain and WithHttpInfo sync
 * methods block on the async WithHttpInfoAsync method, and the plain async method returns only its
 * Data, so all request logic lives in the WithHttpInfoAsync methods. Each of those calls
 * InitParameters, adds path, expand or body values, attaches OAuth2 authentication and sends
 * through MakeRequestAsync. It then reads the reply as an ApiResponse envelope whose Data field is
 * parsed again into the typed result.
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
    /// InitParameters, PathParameters, AddExpandParameter, AddOAuth2Authentication,
    /// MakeRequestAsync, ApiClient, Configuration and OkCode are not declared here and are reached
    /// through the CommonApi base.
    /// </summary>
    public class LocationApi : CommonApi, ILocationApi
    {
        /// <summary>
        /// Templates are relative to the configured base path.
        /// </summary>
        private const string PathLocation = "/location";
        /// <summary>
        /// The {locationId} placeholder matches the key the methods below add to PathParameters.
        /// </summary>
        private const string PathLocationById = "/location/{locationId}";

        /// <summary>
        /// The base address is passed straight to CommonApi.
        /// </summary>
        public LocationApi(string basePath) : base(basePath)
        {
        }

        /// <summary>
        /// When called with no argument, null is handed on to CommonApi.
        /// </summary>
        public LocationApi(Configuration configuration = null) : base(configuration)
        {
        }

        /// <summary>
        /// Drops the status code, message and headers and returns only the parsed location.
        /// </summary>
        public Location LocationGet(Guid locationId, string expand = null)
        {
            return LocationGetWithHttpInfo(locationId, expand: expand).Data;
        }

        public ApiResponse<Location> LocationGetWithHttpInfo(Guid locationId, string expand = null)
        {
            // Blocks the calling thread until the async request finishes; GetAwaiter().GetResult()
            // rethrows the original exception instead of wrapping it in an AggregateException.
            return LocationGetWithHttpInfoAsync(locationId, expand: expand).GetAwaiter().GetResult();
        }

        public async Task<Location> LocationGetAsync(Guid locationId, string expand = null)
        {
            var response = await LocationGetWithHttpInfoAsync(locationId, expand);
            return response.Data;
        }

        public async Task<ApiResponse<Location>> LocationGetWithHttpInfoAsync(Guid locationId, string expand = null)
        {
            InitParameters();

            // The Guid is turned into text by the configured ApiClient and stored under
            // "locationId", the same name as the placeholder in PathLocationById.
            PathParameters.Add("locationId", Configuration.ApiClient.ParameterToString(locationId)); // path parameter
            // The expand value is passed on even when null, leaving that case to
            // AddExpandParameter.
            AddExpandParameter(expand);
            AddOAuth2Authentication();

            // Both LocationGet overloads pass the same operation name, nameof(LocationGet), along
            // with the template and verb.
            var response = await MakeRequestAsync(PathLocationById, Method.GET, nameof(LocationGet));

            // The reply is first read as the untyped ApiResponse envelope. Its Data is then turned
            // back into a JSON string and parsed a second time with JsonConvert, so the Location
            // model is not built by the ApiClient deserializer.
            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Each header value is reduced to its ToString form, and ToDictionary throws if two
            // headers share a name.
            return new ApiResponse<Bat.Api.Models.Location>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<Location>(json.Data.ToString()));
        }

        public IEnumerable<Location> LocationGet(string expand = null)
        {
            return LocationGetWithHttpInfo(expand).Data;
        }

        public ApiResponse<IEnumerable<Location>> LocationGetWithHttpInfo(string expand = null)
        {
            return LocationGetWithHttpInfoAsync(expand).GetAwaiter().GetResult();
        }

        public async Task<IEnumerable<Location>> LocationGetAsync(string expand = null)
        {
            var response = await LocationGetWithHttpInfoAsync(expand);
            return response.Data;
        }

        public async Task<ApiResponse<IEnumerable<Location>>> LocationGetWithHttpInfoAsync(string expand = null)
        {
            InitParameters();

            AddExpandParameter(expand);
            AddOAuth2Authentication();

            // Uses the same flow as the single fetch but sets no path parameter, so the plain
            // PathLocation template is sent.
            var response = await MakeRequestAsync(PathLocation, Method.GET, nameof(LocationGet));

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Data is parsed as a sequence, so the number and order of locations come from the
            // server reply.
            return new ApiResponse<IEnumerable<Bat.Api.Models.Location>>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<IEnumerable<Location>>(json.Data.ToString()));
        }

        public Location LocationPost(LocationCreate body)
        {
            return LocationPostWithHttpInfo(body).Data;
        }

        public ApiResponse<Location> LocationPostWithHttpInfo(LocationCreate body)
        {
            return LocationPostWithHttpInfoAsync(body).GetAwaiter().GetResult();
        }

        public async Task<Location> LocationPostAsync(LocationCreate body)
        {
            var response = await LocationPostWithHttpInfoAsync(body);
            return response.Data;
        }

        public async Task<ApiResponse<Location>> LocationPostWithHttpInfoAsync(LocationCreate body)
        {
            // verify the required parameter 'body' is set
            if (body == null)
            {
                // A null body fails before any parameter setup or network call, with
                // BadRequestCode and a current-culture message naming the parameter, class and
                // operation.
                throw new ApiException(BaseApi.BadRequestCode, string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.MissingRequiredParameter,
                    "body", nameof(LocationApi), nameof(LocationPost)));
            }
            InitParameters();

            object postBody = body;
            // A byte array would be sent as-is. Any other body, such as this LocationCreate, is
            // serialized by ApiClient first.
            if (body.GetType() != typeof(byte[]))
            {
                postBody = ApiClient.Serialize(body); //http body (model) parameter
            }
            AddOAuth2Authentication();

            // The serialized body is passed as the request payload for the POST to PathLocation.
            var response = await MakeRequestAsync(PathLocation, Method.POST, nameof(LocationPost), postBody);

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            return new ApiResponse<Bat.Api.Models.Location>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<Location>(json.Data.ToString()));
        }

        public Location LocationPut(Guid locationId, Location body)
        {
            return LocationPutWithHttpInfo(locationId, body).Data;
        }

        public ApiResponse<Location> LocationPutWithHttpInfo(Guid locationId, Location body)
        {
            return LocationPutWithHttpInfoAsync(locationId, body).GetAwaiter().GetResult();
        }

        public async Task<Location> LocationPutAsync(Guid locationId, Location body)
        {
            var response = await LocationPutWithHttpInfoAsync(locationId, body);
            return response.Data;
        }

        public async Task<ApiResponse<Location>> LocationPutWithHttpInfoAsync(Guid locationId, Location body)
        {
            // verify the required parameter 'body' is set
            if (body == null)
            {
                // The null check runs before locationId is added, so a rejected call leaves the
                // parameter state untouched.
                throw new ApiException(BaseApi.BadRequestCode, string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.MissingRequiredParameter,
                    "body", nameof(LocationApi), nameof(LocationPut)));
            }
            InitParameters();

            // PUT needs both the id, placed in the path, and the full Location, sent in the body.
            PathParameters.Add("locationId", Configuration.ApiClient.ParameterToString(locationId)); // path parameter
            object postBody = body;
            if (body.GetType() != typeof(byte[]))
            {
                postBody = ApiClient.Serialize(body); //http body (model) parameter
            }
            AddOAuth2Authentication();

            var response = await MakeRequestAsync(PathLocationById, Method.PUT, nameof(LocationPut), postBody);

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            return new ApiResponse<Bat.Api.Models.Location>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), JsonConvert.DeserializeObject<Location>(json.Data.ToString()));
        }

        public bool LocationDelete(Guid locationId)
        {
            return LocationDeleteWithHttpInfo(locationId).Data;
        }

        public ApiResponse<bool> LocationDeleteWithHttpInfo(Guid locationId)
        {
            return LocationDeleteWithHttpInfoAsync(locationId).GetAwaiter().GetResult();
        }

        public async Task<bool> LocationDeleteAsync(Guid locationId)
        {
            var response = await LocationDeleteWithHttpInfoAsync(locationId);
            return response.Data;
        }

        public async Task<ApiResponse<bool>> LocationDeleteWithHttpInfoAsync(Guid locationId)
        {
            InitParameters();

            // Delete sends no body; only the id in the path selects the record.
            PathParameters.Add("locationId", Configuration.ApiClient.ParameterToString(locationId)); // path parameter
            AddOAuth2Authentication();

            var response = await MakeRequestAsync(PathLocationById, Method.DELETE, nameof(LocationDelete));

            var json = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Data is true only when the envelope's Code equals OkCode. The HTTP status is
            // reported separately and does not affect this flag.
            return new ApiResponse<bool>((int) response.StatusCode, json.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), json.Code == OkCode);
        }
    }
}
