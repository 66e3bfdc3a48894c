using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Newtonsoft.Json;
using RestSharp;
using Api.Common;
using Api.Common.Properties;
using Bat.Api.Models;
using Bat.Api.Client.Definitions;

namespace Bat.Api.Client
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints.
    /// </summary>    
    public class FlockApi : CommonApi, IFlockApi, IApiAccessor
    {
        /// <summary>
        /// Route templates shared by the list/create calls and the by-id calls; the "{flockId}"
        /// token must match the key added to PathParameters.
        /// </summary>
        const string PathFlock = "/flock";
        /// <summary>
        /// The placeholder name here and the "flockId" key used in PathParameters.Add must stay
        /// identical, or the identifier is not substituted into the route.
        /// </summary>
        const string PathFlockById = "/flock/{flockId}";

        #region Constructors

        /// <summary>
        /// Instantiate a FlockApi object with specific base path.
        /// </summary>
        /// <param name="basePath">The base path to use.</param>
        public FlockApi(string basePath) : base(basePath)
        { }

        /// <summary>
        /// Instantiate a FlockApi object with specific configuration.
        /// </summary>
        /// <param name="configuration">An instance of a <see cref="Configuration"/>.</param>
        public FlockApi(Configuration configuration = null) : base(configuration)
        { }
        #endregion Constructors

        #region Public Methods

                /// <summary>
        /// Retrieves a <see cref="Flock"/> object from its unique identifier.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to retrieve.
        /// </param>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// Flock instance
        /// </returns>
        public Flock FlockGet(Guid flockId, string expand = null)
        {
            // Returns only the deserialized payload; the status code, message and headers stay on
            // the ApiResponse wrapper.
            return FlockGetWithHttpInfo(flockId, expand).Data;
        }

        /// <summary>
        /// Retrieves a <see cref="Flock"/> object from its unique identifier.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to retrieve.
        /// </param>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// ApiResponse of <see cref="Flock" /> instance
        /// </returns> 
        public ApiResponse<Flock> FlockGetWithHttpInfo(
            Guid flockId, string expand = null)
        {
            // Blocks on the asynchronous form so both share one code path.
            // GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException.
            return FlockGetWithHttpInfoAsync(flockId, expand)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Retrieves a <see cref="Flock"/> object from its unique identifier asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to retrieve.
        /// </param>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// Flock instance
        /// </returns>
        public async Task<Flock> FlockGetAsync(
            Guid flockId, string expand = null)
        {
            // Unwraps the response to just the Flock, matching the synchronous FlockGet.
            ApiResponse<Flock> localVarResponse =
                await FlockGetWithHttpInfoAsync(flockId, expand);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Retrieves a <see cref="Flock"/> object from its unique identifier
        /// asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to retrieve.
        /// </param>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// Task of ApiResponse of <see cref="Flock" />
        /// </returns>
        public async Task<ApiResponse<Flock>> FlockGetWithHttpInfoAsync(
            Guid flockId, string expand = null)
        {
            // Clears the request state held on the base class before this call adds its own
            // parameters, so nothing carries over from an earlier call on the same instance.
            InitParameters();

            // The Guid is turned into its string form through the API client so the route token is
            // filled the same way in every call.
            PathParameters.Add("flockId", Configuration.ApiClient.ParameterToString(flockId));

            // With a null expand this presumably adds nothing, leaving the default response shape.
            AddExpandParameter(expand);

            // Authentication is added after the other parameters and before the request is sent;
            // every call in this class follows that order.
            AddOAuth2Authentication();

            // The last argument names the operation, which the base class can use when reporting
            // errors.
            IRestResponse response = await MakeRequestAsync(
                PathFlockById, Method.GET, "FlockGet");
            // The body is a response envelope whose Data holds the real payload, so it is
            // unwrapped first into the shared ApiResponse model.
            var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(
                response, typeof(Bat.Api.Models.ApiResponse));

            // Data is round-tripped through ToString and parsed again as a Flock. When the
            // envelope carries no Data, the ToString call throws.
            return new ApiResponse<Flock>(    
                (int) response.StatusCode,
                apiResponse.Message, 
                response.Headers.ToDictionary(
                    x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<Flock>
                    (apiResponse.Data.ToString()));          
        }

        /// <summary>
        /// Get a list of all flocks.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>An enumerable list of <see cref="Flock"/> instances. </returns>
        public IEnumerable<Flock> FlockGet(string expand = null)        
        {
            // Same name as the single-flock overload; calling it without a Guid selects this list
            // form.
            return FlockGetWithHttpInfo(expand).Data;
        }

        /// <summary>
        /// Get a list of all flocks.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// ApiResponse of enumerable <see cref="Flock" />
        /// </returns>        
        public ApiResponse<IEnumerable<Flock>> FlockGetWithHttpInfo(string expand = null)
        {
            // Synchronous wrapper over the asynchronous list call.
            return FlockGetWithHttpInfoAsync(expand)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Get a list of all flocks asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// Task of <see cref="IEnumerable{Flock}" />
        /// </returns>
        public async Task<IEnumerable<Flock>> FlockGetAsync(string expand = null)        
        {
            // Unwraps to the bare sequence of flocks.
            ApiResponse<IEnumerable<Flock>> localVarResponse =
                await FlockGetWithHttpInfoAsync(expand);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get a list of all flocks asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="expand">
        /// Optional parameter indicating which extended collections to include.
        /// </param>
        /// <returns>
        /// Task of ApiResponse of <see cref="IEnumerable{Flock}" />
        /// </returns>        
        public async Task<ApiResponse<IEnumerable<Flock>>> FlockGetWithHttpInfoAsync(
            string expand = null)
        {
            // Resets shared request state; no path parameter is needed for the collection route.
            InitParameters();
            
            // The expand option applies to every flock in the list.
            AddExpandParameter(expand);

            // Must come before MakeRequestAsync, since the request is built from the state
            // collected so far.
            AddOAuth2Authentication();

            // Calls the collection route, not the by-id route.
            IRestResponse response = await MakeRequestAsync(
                PathFlock, Method.GET, "FlockGet");            
            // The list is also wrapped in the common envelope before it is deserialized.
            var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(
                response, typeof(Bat.Api.Models.ApiResponse));

            // An empty JSON array in Data gives an empty sequence; missing Data fails at ToString.
            return new ApiResponse<IEnumerable<Flock>>(
                (int) response.StatusCode,
                apiResponse.Message, 
                response.Headers.ToDictionary(
                    x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<Flock>>
                    (apiResponse.Data.ToString()));           
        }

        /// <summary>
        /// Creates a new flock.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="body">
        /// Required parameter with the new flock body.
        /// </param>
        /// <returns>
        /// The new created flock.
        /// </returns>        
        public Flock FlockPost(FlockCreate body)        
        {
            // Returns the created flock as the server sent it back.
            return FlockPostWithHttpInfo(body).Data;
        }

        /// <summary>
        /// Creates a new flock.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="body">
        /// Required parameter with the new flock body.
        /// </param>
        /// <returns>
        /// ApiResponse of the new created <see cref="Flock" />
        /// </returns>  
        public ApiResponse<Flock> FlockPostWithHttpInfo(FlockCreate body)        
        {
            // Synchronous wrapper over the asynchronous create call.
            return FlockPostWithHttpInfoAsync(body)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Creates a new flock asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="body">
        /// Required parameter with the new flock body.
        /// </param>
        /// <returns>
        /// Task of the new created <see cref="Flock" />
        /// </returns>  
        public async Task<Flock> FlockPostAsync(FlockCreate body)        
        {
            // Unwraps the created flock from the response wrapper.
            ApiResponse<Flock> localVarResponse = 
                await FlockPostWithHttpInfoAsync(body);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Creates a new flock asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="body">
        /// Required parameter with the new flock body.
        /// </param>
        /// <returns>
        /// Task of ApiResponse of the new created <see cref="Flock" />
        /// </returns>  
        public async Task<ApiResponse<Flock>> FlockPostWithHttpInfoAsync(FlockCreate body)        
        {
            // verify the required parameter 'body' is set
            if (body == null)
            {
                // A null body is rejected before any parameter state is reset or any request is
                // sent, and it is reported with the bad-request code.
                throw new ApiException(
                    BadRequestCode,
                    String.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter,
                    "body", "FlockApi", "FlockPost"));
            }

            // Called after validation, so a rejected call leaves the earlier request state
            // untouched.
            InitParameters();

            // Handle byte arrays.
            object postBody = typeof(byte[]) == body.GetType() ? 
                body : 
                ApiClient.Serialize(body); // http body (model) parameter

            // Authentication is added after the body is prepared, keeping the same order as the
            // other calls.
            AddOAuth2Authentication();

            // The serialized body is passed through explicitly; unlike the parameter collections,
            // it is not held on the instance.
            IRestResponse localVarResponse = await MakeRequestAsync(
                PathFlock, 
                Method.POST, 
                "FlockPost", 
                postBody);
            // Create responses use the same envelope as reads.
            var response = (ApiResponse)Configuration.ApiClient.Deserialize(
                localVarResponse, typeof(Bat.Api.Models.ApiResponse));

            // The flock in Data is the server's version, which may hold fields that FlockCreate
            // lacks.
            return new ApiResponse<Flock>(
                (int)localVarResponse.StatusCode,
                response.Message,
                localVarResponse.Headers.ToDictionary(
                    x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<Flock>
                    (response.Data.ToString()));            
        }

        /// <summary>
        /// Updates a single flock.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier 
        /// specifically the unique identifier of the flock to update.
        /// </param>
        /// <param name="body">
        /// Required parameter with the flock body.
        /// </param>
        /// <returns>
        /// The updated flock
        /// </returns>
        public Flock FlockPut(Guid flockId, Flock body)        
        {
            // Returns the flock as it stands after the update.
            return FlockPutWithHttpInfo(flockId, body).Data;
        }

        /// <summary>
        /// Updates a single flock.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier 
        /// specifically the unique identifier of the flock to update.
        /// </param>
        /// <param name="body">
        /// Required parameter with the flock body.
        /// </param>
        /// <returns>
        /// ApiResponse of the updated flock
        /// </returns> 
        public ApiResponse<Flock> FlockPutWithHttpInfo(Guid flockId, Flock body)        
        {
            // Synchronous wrapper over the asynchronous update call.
            return FlockPutWithHttpInfoAsync(flockId, body)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Updates a single flock asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier 
        /// specifically the unique identifier of the flock to update.
        /// </param>
        /// <param name="body">
        /// Required parameter with the flock body.
        /// </param>
        /// <returns>
        /// Task of the updated flock
        /// </returns>
        public async Task<Flock> FlockPutAsync(Guid flockId, Flock body)        
        {
            // Unwraps the updated flock.
            ApiResponse<Flock> localVarResponse =
                await FlockPutWithHttpInfoAsync(flockId, body);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Updates a single flock asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier 
        /// specifically the unique identifier of the flock to update.
        /// </param>
        /// <param name="body">
        /// Required parameter with the flock body.
        /// </param>
        /// <returns>
        /// Task of ApiResponse of the updated flock
        /// </returns> 
        public async Task<ApiResponse<Flock>> FlockPutWithHttpInfoAsync(
            Guid flockId, Flock body)        
        {
            // verify the required parameter 'body' is set
            if (body == null)
            {
                // Validation comes before InitParameters, so a null body throws without touching
                // shared state.
                throw new ApiException(
                    BadRequestCode,
                    String.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter,
                    "body", "FlockApi", "FlockPut"));
            }

            // The flockId path parameter is added only after this reset, so it is not lost.
            InitParameters();

            // The route identifier and any identifier inside the body are separate; the route
            // decides which flock is updated.
            PathParameters.Add("flockId", Configuration.ApiClient.ParameterToString(flockId));

            // Handle byte arrays.
            object postBody = typeof(byte[]) == body.GetType() ? 
                body : 
                ApiClient.Serialize(body); // http body (model) parameter

            // Authentication is added last, after the path parameter and the body.
            AddOAuth2Authentication();

            // Sent as PUT to the by-id route, with the serialized flock as the body.
            IRestResponse localVarResponse = await MakeRequestAsync(
                PathFlockById, 
                Method.PUT, 
                "FlockPut", 
                postBody);
            // Update responses use the same envelope as reads.
            var response = (ApiResponse)Configuration.ApiClient.Deserialize(
                localVarResponse, typeof(Bat.Api.Models.ApiResponse));

            // The returned flock is parsed from the envelope's Data, not taken from the body that
            // was sent.
            return new ApiResponse<Flock>(
               (int)localVarResponse.StatusCode,
               response.Message,
               localVarResponse.Headers.ToDictionary(
                   x => x.Name, x => x.Value.ToString()),
               JsonConvert.DeserializeObject<Flock>
                   (response.Data.ToString()));
        }

        /// <summary>
        /// Deletes a flock.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to delete.
        /// </param>
        /// <returns>
        /// TRUE if item was successfuly deleted.
        /// </returns>
        public bool FlockDelete(Guid flockId)        
        {
            // A false result means the server answered with a code other than OkCode, not that the
            // call threw.
            return FlockDeleteWithHttpInfo(flockId).Data;
        }

        /// <summary>
        /// Deletes a flock.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to delete.
        /// </param>
        /// <returns>
        /// TRUE if item was successfuly deleted.
        /// </returns>  
        public ApiResponse<bool> FlockDeleteWithHttpInfo(Guid flockId)        
        {
            // Synchronous wrapper over the asynchronous delete call.
            return FlockDeleteWithHttpInfoAsync(flockId)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Deletes a flock asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to delete.
        /// </param>
        /// <returns>
        /// Task of TRUE if item was successfuly deleted.
        /// </returns> 
        public async Task<bool> FlockDeleteAsync(Guid flockId)        
        {
            // Unwraps to the success flag.
            ApiResponse<bool> localVarResponse =
                await FlockDeleteWithHttpInfoAsync(flockId);
            return localVarResponse.Data;
        }
        
        /// <summary>
        /// Deletes a flock asynchronously.
        /// </summary>
        /// <exception cref="ApiException">
        /// Exceptions related to making the HTTP request.
        /// </exception>
        /// <param name="flockId">
        /// The required parameter flock identifier specifically the 
        /// unique identifier of the flock to delete.
        /// </param>
        /// <returns>
        /// Task of ApiResponse of TRUE if item was successfuly deleted.
        /// </returns> 
        public async Task<ApiResponse<bool>> FlockDeleteWithHttpInfoAsync(
            Guid flockId)
        {
            // Resets shared request state before adding the identifier.
            InitParameters();

            // The key must match the "{flockId}" placeholder in PathFlockById.
            PathParameters.Add("flockId", Configuration.ApiClient.ParameterToString(flockId));

            // Authentication goes on after the path parameter, as in the other calls.
            AddOAuth2Authentication();

            // No body is sent with a DELETE.
            IRestResponse response = await MakeRequestAsync(
                PathFlockById, Method.DELETE, "FlockDelete");
            // Even a delete response is read through the envelope, so its Code can be checked.
            var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(
                response, typeof(Bat.Api.Models.ApiResponse));

            // Success is read from the envelope's Code compared with OkCode, not from the HTTP
            // status.
            return new ApiResponse<bool>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(
                    x => x.Name, x => x.Value.ToString()),
                apiResponse.Code == BaseApi.OkCode);            
        }

        #endregion Public Methods

        #region Interface Implementation

        /// <summary>
        /// Explicit interface members that pass through to the base class, so the interface and the
        /// class share one configuration.
        /// </summary>
        Configuration IApiAccessor.Configuration {
            get { return base.Configuration; }
            set { base.Configuration = value; }
        }

        /// <summary>
        /// Forwards to the base implementation without changing the path.
        /// </summary>
        string IApiAccessor.GetBasePath()
        {
            return base.GetBasePath();
        }

        /// <summary>
        /// Passes through to the base, so a factory set through the interface also affects direct
        /// calls.
        /// </summary>
        ExceptionFactory IApiAccessor.ExceptionFactory
        {
            get { return base.ExceptionFactory; }
            set { base.ExceptionFactory = value; }
        }

        #endregion Interface Implementation
    }
}
