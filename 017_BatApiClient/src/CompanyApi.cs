/*
 * Reads the current company with GET and replaces it with PUT on the same path. Each operation has
 * four forms. The synchronous and Data-only forms all lead to the async WithHttpInfo method. That
 * method prepares parameters, adds OAuth2 authentication and sends the request through the
 * inherited MakeRequestAsync. It then unwraps the server's generic response envelope into a typed
 * Company.
 */
using RestSharp;
using System;
using System.Linq;
using System.Threading.Tasks;
using Bat.Api.Models;
using Api.Common;
using Api.Common.Helpers;
using Bat.Api.Client.Definitions;
using Newtonsoft.Json;

namespace Bat.Api.Client
{
	public class CompanyApi : CommonApi, ICompanyApi
	{
		#region HTTP Paths

		/// <summary>
		/// One path serves both the GET and the PUT operation below.
		/// </summary>
		private const string PathCompanyCurrent = "/company/current";

		#endregion HTTP Paths

		#region Configuration

		public CompanyApi(string basePath)
			: base(basePath)
		{ }

		public CompanyApi(Configuration configuration = null)
			: base(configuration)
		{ }

		#endregion Configuration

		#region Definition Members

		public Company CompanyCurrentGet()
		{
			return CompanyCurrentGetWithHttpInfo().Data;
		}

		public ApiResponse<Company> CompanyCurrentGetWithHttpInfo()
		{
			// Blocks on the async version. GetAwaiter().GetResult() rethrows the original
			// exception rather than wrapping it in an AggregateException.
			return CompanyCurrentGetWithHttpInfoAsync().GetAwaiter().GetResult();
		}

		public async Task<Company> CompanyCurrentGetAsync()
		{
			return (await CompanyCurrentGetWithHttpInfoAsync()).Data;
		}

		public async Task<ApiResponse<Company>> CompanyCurrentGetWithHttpInfoAsync()
		{
			// Runs before authentication and the request, the same order every request method in
			// these clients follows.
			InitParameters();

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathCompanyCurrent, Method.GET, "CompanyCurrentGet");

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			// Decoding is two-stage. The body is first read as a generic ApiResponse envelope,
			// then its Data is turned back into text and parsed as Company. The status code comes
			// from the HTTP response and the message from the envelope.
			return new ApiResponse<Company>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<Company>(apiResponse.Data.ToString()));
		}

		public Company CompanyCurrentPut(CompanyCreate body)
		{
			return CompanyCurrentPutWithHttpInfo(body).Data;
		}

		public ApiResponse<Company> CompanyCurrentPutWithHttpInfo(CompanyCreate body)
		{
			return CompanyCurrentPutWithHttpInfoAsync(body).GetAwaiter().GetResult();
		}

		public async Task<Company> CompanyCurrentPutAsync(CompanyCreate body)
		{
			return (await CompanyCurrentPutWithHttpInfoAsync(body)).Data;
		}

		public async Task<ApiResponse<Company>> CompanyCurrentPutWithHttpInfoAsync(CompanyCreate body)
		{
			// verify the required parameter 'body' is set
			if (body == null)
			{
				// A null body fails before any request is built, with BadRequestCode and a message
				// naming the parameter, class and operation.
				throw new ApiException(global::Api.Common.BaseApi.BadRequestCode, String.Format(System.Globalization.CultureInfo.CurrentCulture, global::Api.Common.Properties.Resources.MissingRequiredParameter, "body", "CompanyApi", "CompanyCurrentPut"));
			}

			InitParameters();

			// A byte array would be sent unchanged; any other body is serialized by ApiClient
			// first.
			object postBody = body.GetType() != typeof(byte[]) ? ApiClient.Serialize(body) : body;

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathCompanyCurrent, Method.PUT, "CompanyCurrentPut", postBody);

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			// Same unwrapping as the GET path, so a PUT returns the company as the server reports
			// it after the update.
			return new ApiResponse<Company>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<Company>(apiResponse.Data.ToString()));
		}

		#endregion Definition Members
	}
}
