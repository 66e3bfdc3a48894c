/*
 * Wraps the bird endpoints of a REST service in a typed client. Each operation comes in four
 * forms: data-only sync, full-response sync, data-only async and full-response async. The first
 * three forms only call down to the full-response async method, so each request is built in one
 * place. That method calls InitParameters first, then fills PathParameters and the expand value,
 * adds OAuth2 authentication, and sends the request through MakeRequestAsync with a path template
 * and an operation name. The reply body is read as an ApiResponse envelope whose Data is parsed
 * again as the target type, while status and headers come from the raw RestSharp response.
 */
using Api.Common;
using Api.Common.Properties;
using Bat.Api.Client.Definitions;
using Bat.Api.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Bat.Api.Client
{
    /// <inheritdoc cref="IBirdApi"/>
    public class BirdApi : CommonApi, IBirdApi
    {
        /// <summary>
        /// Builds a client for the given base address; all setup is left to CommonApi and BaseApi.
        /// </summary>
        public BirdApi(string basePath)
            : base(basePath)
        {
            // do nothing
        }

        /// <summary>
        /// With no argument, null is passed on, and BaseApi decides what a null Configuration
        /// means.
        /// </summary>
        public BirdApi(Configuration configuration = null)
            : base(configuration)
        {
            // do nothing
        }

        /// <summary>
        /// Shared by the list GET and the POST, which differ only in HTTP method and body.
        /// </summary>
        private const string PathBird = "/bird";
        /// <summary>
        /// The {birdId} placeholder must match the key that the by-id methods add to
        /// PathParameters, so renaming one means renaming the other.
        /// </summary>
        private const string PathBirdById = "/bird/{birdId}";

        /// <inheritdoc/>
        public Bird BirdGet(Guid birdId, string expand = null)
        {
            // Goes through the full-response sync form and keeps only Data, dropping status,
            // message and headers.
            return this.BirdGetWithHttpInfo(birdId, expand).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<Bird> BirdGetWithHttpInfo(Guid birdId, string expand = null)
        {
            // GetAwaiter().GetResult() waits synchronously and rethrows the first exception itself
            // rather than wrapping it in an AggregateException, so callers catch ApiException
            // directly.
            return this.BirdGetWithHttpInfoAsync(birdId, expand).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<Bird> BirdGetAsync(Guid birdId, string expand = null)
        {
            // Awaits the full response and returns only its Data.
            return (await this.BirdGetWithHttpInfoAsync(birdId, expand)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<Bird>> BirdGetWithHttpInfoAsync(Guid birdId, string expand = null)
        {
            // create path and map variables
            this.InitParameters();
            // The Guid becomes text through ParameterToString and is stored under birdId, which
            // fills the {birdId} placeholder of PathBirdById. It is added after InitParameters,
            // which each request method calls before touching PathParameters.
            this.PathParameters.Add("birdId", this.Configuration.ApiClient.ParameterToString(birdId)); // path parameter

            // query parameters
            this.AddExpandParameter(expand);

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync(PathBirdById, Method.GET, "BirdGet");

            // The body is read first as the generic ApiResponse envelope, not as Bird. The
            // envelope supplies Message and Data, while the status code is taken from the raw
            // response.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Data is turned back into JSON text with ToString and parsed a second time as Bird. A
            // null Data makes ToString throw NullReferenceException. Two response headers with the
            // same name make ToDictionary throw ArgumentException.
            return new ApiResponse<Bird>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<Bird>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<Bird> BirdGet(string expand = null)
        {
            // Returns only the sequence of birds from the full response.
            return this.BirdGetWithHttpInfo(expand).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<Bird>> BirdGetWithHttpInfo(string expand = null)
        {
            // Blocks on the async list request in the same way as the single-bird form.
            return this.BirdGetWithHttpInfoAsync(expand).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Bird>> BirdGetAsync(string expand = null)
        {
            // Awaits the list request and returns only its Data.
            return (await this.BirdGetWithHttpInfoAsync(expand)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<Bird>>> BirdGetWithHttpInfoAsync(string expand = null)
        {
            // create path and map variables
            this.InitParameters();

            // query parameters
            this.AddExpandParameter(expand);

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync(PathBird, Method.GET, "BirdGet");

            // Envelope handling is the same as for a single bird, but here Data must hold a JSON
            // array.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // JsonConvert reads the array into an IEnumerable<Bird>, so an empty array gives an
            // empty sequence rather than null.
            return new ApiResponse<IEnumerable<Bird>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<Bird>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public Bird BirdPost(BirdCreate body)
        {
            // Returns only the created bird from the full response.
            return this.BirdPostWithHttpInfo(body).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<Bird> BirdPostWithHttpInfo(BirdCreate body)
        {
            // Blocks on the async POST, so a null body surfaces here as the ApiException thrown
            // below.
            return this.BirdPostWithHttpInfoAsync(body).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<Bird> BirdPostAsync(BirdCreate body)
        {
            // Awaits the POST and returns only the bird read from the reply.
            return (await this.BirdPostWithHttpInfoAsync(body)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<Bird>> BirdPostWithHttpInfoAsync(BirdCreate body)
        {
            // The null check runs before InitParameters, so a missing body throws before any
            // request state is set or any network call is made.
            if (body == null)
            {
                // The message is built with the current culture from the MissingRequiredParameter
                // resource, filled with the parameter, class and operation names. BadRequestCode
                // is passed alongside it.
                throw new ApiException(BadRequestCode, string.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter, "body", "BirdApi", "BirdPost"));
            }

            // Resets request parameters; the create path has no placeholder, so nothing is added
            // to PathParameters.
            this.InitParameters();
            // A body whose runtime type is byte[] would go out unchanged; anything else is
            // serialized by ApiClient.Serialize, and that result becomes the request body.
            object postBody = body.GetType() == typeof(byte[]) ? body : (object)ApiClient.Serialize(body);

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // Same path as the list GET; only the method and the body differ.
            IRestResponse response = await this.MakeRequestAsync(PathBird, Method.POST, "BirdPost", postBody);

            // The reply is read as the envelope, so the service must wrap the created bird in
            // Data.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // The bird in the reply is parsed from Data text, in the same way as the GET forms.
            return new ApiResponse<Bird>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<Bird>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public Bird BirdPut(Guid birdId, Bird body)
        {
            // Returns only the updated bird.
            return this.BirdPutWithHttpInfo(birdId, body).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<Bird> BirdPutWithHttpInfo(Guid birdId, Bird body)
        {
            // Blocks on the async PUT; both the id and the body go through unchanged.
            return this.BirdPutWithHttpInfoAsync(birdId, body).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<Bird> BirdPutAsync(Guid birdId, Bird body)
        {
            // Awaits the PUT and returns only its Data.
            return (await this.BirdPutWithHttpInfoAsync(birdId, body)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<Bird>> BirdPutWithHttpInfoAsync(Guid birdId, Bird body)
        {
            // The body is checked before the path parameter is added, so a null body fails even
            // when the id is valid.
            if (body == null)
            {
                // Same message format as the POST check, naming BirdPut as the operation.
                throw new ApiException(BadRequestCode, string.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter, "body", "BirdApi", "BirdPut"));
            }

            // create path and map variables
            this.InitParameters();
            // The id fills {birdId} in PathBirdById, so the bird is addressed by the URL, not by
            // any id inside the body.
            this.PathParameters.Add("birdId", this.Configuration.ApiClient.ParameterToString(birdId)); // path parameter
            // Serialized the same way as the POST body, after the path parameter is set.
            object postBody = body.GetType() == typeof(byte[]) ? body : (object)ApiClient.Serialize(body);

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // The PUT uses the by-id path and sends the serialized bird as the request body.
            IRestResponse response = await this.MakeRequestAsync(PathBirdById, Method.PUT, "BirdPut", postBody);

            // Read as the envelope, as in the other methods.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // The returned bird is the service's version from the reply, not the body that was
            // sent.
            return new ApiResponse<Bird>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<Bird>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public bool BirdDelete(Guid birdId)
        {
            // True only when the envelope code equals OkCode.
            return this.BirdDeleteWithHttpInfo(birdId).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<bool> BirdDeleteWithHttpInfo(Guid birdId)
        {
            // Blocks on the async delete and returns the full response with its bool.
            return this.BirdDeleteWithHttpInfoAsync(birdId).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<bool> BirdDeleteAsync(Guid birdId)
        {
            // Awaits the delete and returns only the success flag.
            return (await this.BirdDeleteWithHttpInfoAsync(birdId)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<bool>> BirdDeleteWithHttpInfoAsync(Guid birdId)
        {
            // create path and map variables
            this.InitParameters();
            // Only the id is needed; no body or query value is added.
            this.PathParameters.Add("birdId", this.Configuration.ApiClient.ParameterToString(birdId)); // path parameter

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // A delete sends no body.
            IRestResponse response = await this.MakeRequestAsync(PathBirdById, Method.DELETE, "BirdDelete");

            // Only Code and Message are read from the envelope; Data is ignored, so a delete reply
            // needs no payload.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Data is true only when apiResponse.Code equals OkCode. For example, an HTTP 200
            // whose envelope code differs from OkCode still yields false, and the HTTP status is
            // reported separately in the first argument.
            return new ApiResponse<bool>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                apiResponse.Code == OkCode);
        }

        /// <inheritdoc/>
        public IEnumerable<Bird> BirdTemplateGet(string expand = null)
        {
            // Returns only the template birds.
            return this.BirdTemplateGetWithHttpInfo(expand).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<Bird>> BirdTemplateGetWithHttpInfo(string expand = null)
        {
            // Blocks on the async template request.
            return this.BirdTemplateGetWithHttpInfoAsync(expand).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Bird>> BirdTemplateGetAsync(string expand = null)
        {
            // Awaits the template request and returns only its Data.
            return (await this.BirdTemplateGetWithHttpInfoAsync(expand)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<Bird>>> BirdTemplateGetWithHttpInfoAsync(string expand = null)
        {
            // create path and map variables
            this.InitParameters();

            // query parameters
            this.AddExpandParameter(expand);

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/template", Method.GET, "BirdTemplateGet");

            // The template list uses the same envelope and array handling as the plain list.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Template birds are parsed as the same Bird type as stored birds.
            return new ApiResponse<IEnumerable<Bird>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<Bird>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<Bird> BirdTemplateGetByProductName(string name)
        {
            // Returns only the template birds found for the given product name.
            return this.BirdTemplateGetByProductNameWithHttpInfo(name).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<Bird>> BirdTemplateGetByProductNameWithHttpInfo(string name)
        {
            // Blocks on the async request; a null name throws ApiException from there.
            return this.BirdTemplateGetByProductNameWithHttpInfoAsync(name).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Bird>> BirdTemplateGetByProductNameAsync(string name)
        {
            // Awaits the request and returns only its Data.
            return (await this.BirdTemplateGetByProductNameWithHttpInfoAsync(name)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<Bird>>> BirdTemplateGetByProductNameWithHttpInfoAsync(string name)
        {
            // Only null is rejected; an empty string passes the check and goes on to
            // ParameterToString.
            if (name == null)
            {
                // The message names the name parameter and this operation.
                throw new ApiException(BadRequestCode, string.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter, "name", "BirdApi", "BirdTemplateGetByProductName"));
            }

            // create path and map variables
            this.InitParameters();
            // The key name fills the {name} placeholder of the template path in the request below.
            this.PathParameters.Add("name", this.Configuration.ApiClient.ParameterToString(name)); // path parameter

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/template/byProduct/{name}", Method.GET, "BirdTemplateGetByProductName");

            // Same envelope handling as the other list requests.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // An empty array from the service gives an empty sequence.
            return new ApiResponse<IEnumerable<Bird>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<Bird>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<string> BirdTemplateGetCompany()
        {
            // Returns only the company strings.
            return this.BirdTemplateGetCompanyWithHttpInfo().Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<string>> BirdTemplateGetCompanyWithHttpInfo()
        {
            // Blocks on the async company request.
            return this.BirdTemplateGetCompanyWithHttpInfoAsync().GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<string>> BirdTemplateGetCompanyAsync()
        {
            // Awaits the request and returns only its Data.
            return (await this.BirdTemplateGetCompanyWithHttpInfoAsync()).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<string>>> BirdTemplateGetCompanyWithHttpInfoAsync()
        {
            // create path and map variables
            this.InitParameters();

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/template/company", Method.GET, "BirdTemplateGetCompany");

            // The envelope's Data must hold a JSON array of strings here, not birds.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // JsonConvert reads Data as IEnumerable<string>, so non-string items in the array fail
            // to convert.
            return new ApiResponse<IEnumerable<string>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<string>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<string> BirdTemplateGetCompanyName(string name)
        {
            // Returns only the strings for the given name.
            return this.BirdTemplateGetCompanyNameWithHttpInfo(name).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<string>> BirdTemplateGetCompanyNameWithHttpInfo(string name)
        {
            // Blocks on the async request.
            return this.BirdTemplateGetCompanyNameWithHttpInfoAsync(name).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<string>> BirdTemplateGetCompanyNameAsync(string name)
        {
            // Awaits the request and returns only its Data.
            return (await this.BirdTemplateGetCompanyNameWithHttpInfoAsync(name)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<string>>> BirdTemplateGetCompanyNameWithHttpInfoAsync(string name)
        {
            // Only null is rejected; an empty name is still sent.
            if (name == null)
            {
                throw new ApiException(BadRequestCode, string.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter, "name", "BirdApi", "BirdTemplateGetCompanyName"));
            }

            // create path and map variables
            this.InitParameters();
            // Fills {name} in the template-company path.
            this.PathParameters.Add("name", this.Configuration.ApiClient.ParameterToString(name)); // path parameter

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/template/company/{name}", Method.GET, "BirdTemplateGetCompanyName");

            // Same envelope handling as the unfiltered template-company request.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Parsed as strings, not birds.
            return new ApiResponse<IEnumerable<string>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<string>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<Bird> BirdGetByProductName(string name)
        {
            // Returns only the birds found for the given product name.
            return this.BirdGetByProductNameWithHttpInfo(name).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<Bird>> BirdGetByProductNameWithHttpInfo(string name)
        {
            // Blocks on the async request.
            return this.BirdGetByProductNameWithHttpInfoAsync(name).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Bird>> BirdGetByProductNameAsync(string name)
        {
            // Awaits the request and returns only its Data.
            return (await this.BirdGetByProductNameWithHttpInfoAsync(name)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<Bird>>> BirdGetByProductNameWithHttpInfoAsync(string name)
        {
            // Only null is rejected before the request is built.
            if (name == null)
            {
                throw new ApiException(BadRequestCode, string.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter, "name", "BirdApi", "BirdGetByProductName"));
            }

            // create path and map variables
            this.InitParameters();
            // The key must stay name to match the {name} placeholder below.
            this.PathParameters.Add("name", this.Configuration.ApiClient.ParameterToString(name)); // path parameter

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/byProduct/{name}", Method.GET, "BirdGetByProductName");

            // Same envelope handling as the template-by-product request, but on the non-template
            // path.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // An empty array gives an empty sequence.
            return new ApiResponse<IEnumerable<Bird>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<Bird>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<string> BirdGetCompany()
        {
            // Returns only the company strings.
            return this.BirdGetCompanyWithHttpInfo().Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<string>> BirdGetCompanyWithHttpInfo()
        {
            // Blocks on the async request.
            return this.BirdGetCompanyWithHttpInfoAsync().GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<string>> BirdGetCompanyAsync()
        {
            // Awaits the request and returns only its Data.
            return (await this.BirdGetCompanyWithHttpInfoAsync()).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<string>>> BirdGetCompanyWithHttpInfoAsync()
        {
            // create path and map variables
            this.InitParameters();

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/company", Method.GET, "BirdGetCompany");

            // The envelope's Data must hold an array of strings.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Parsed as IEnumerable<string>, the same as the template-company form.
            return new ApiResponse<IEnumerable<string>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<string>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc/>
        public IEnumerable<string> BirdGetCompanyName(string name)
        {
            // Returns only the strings for the given name.
            return this.BirdGetCompanyNameWithHttpInfo(name).Data;
        }

        /// <inheritdoc/>
        public ApiResponse<IEnumerable<string>> BirdGetCompanyNameWithHttpInfo(string name)
        {
            // Blocks on the async request.
            return this.BirdGetCompanyNameWithHttpInfoAsync(name).GetAwaiter().GetResult();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<string>> BirdGetCompanyNameAsync(string name)
        {
            // Awaits the request and returns only its Data.
            return (await this.BirdGetCompanyNameWithHttpInfoAsync(name)).Data;
        }

        /// <inheritdoc/>
        public async Task<ApiResponse<IEnumerable<string>>> BirdGetCompanyNameWithHttpInfoAsync(string name)
        {
            // Only null is rejected; an empty string passes.
            if (name == null)
            {
                throw new ApiException(BadRequestCode, string.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter, "name", "BirdApi", "BirdGetCompanyName"));
            }

            // create path and map variables
            this.InitParameters();
            // The key fills the {name} placeholder of the company path.
            this.PathParameters.Add("name", this.Configuration.ApiClient.ParameterToString(name)); // path parameter

            // authentication (OAuth2) required
            this.AddOAuth2Authentication();

            // make request
            IRestResponse response = await this.MakeRequestAsync("/bird/company/{name}", Method.GET, "BirdGetCompanyName");

            // Same envelope handling as the other string lists.
            ApiResponse apiResponse = (ApiResponse)this.Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));
            // Parsed as strings from the envelope's Data text.
            return new ApiResponse<IEnumerable<string>>(
                (int)response.StatusCode,
                apiResponse.Message,
                response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
                JsonConvert.DeserializeObject<IEnumerable<string>>(apiResponse.Data.ToString()));
        }

        /// <inheritdoc cref="IApiAccessor.Configuration"/>
        Configuration IApiAccessor.Configuration { get => Configuration; set => Configuration = value; }

        /// <inheritdoc/>
        string IApiAccessor.GetBasePath()
        {
            // Forwards to the base class, so callers using IApiAccessor get the same address as
            // callers of BaseApi.
            return base.GetBasePath();
        }

        /// <inheritdoc cref="IApiAccessor.ExceptionFactory"/>
        ExceptionFactory IApiAccessor.ExceptionFactory
        {
            // Reads the inherited ExceptionFactory, so the interface and the class share one
            // value.
            get
            {
                return ExceptionFactory;
            }

            // Writing through the interface replaces the factory seen by the class itself.
            set
            {
                ExceptionFactory = value;
            }
        }
    }
}
