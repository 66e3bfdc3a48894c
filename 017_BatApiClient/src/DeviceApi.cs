/*
 * Client for device resources: fetch one by id or a filtered list, create, replace, delete and
 * synchronize. Every operation has a sync/async and Data/WithHttpInfo pair, and every form ends in
 * the async WithHttpInfo method. Each of those follows one order: InitParameters, then path, query
 * or expand parameters, then OAuth2 authentication, then MakeRequestAsync on one of three path
 * templates. Responses arrive as a generic ApiResponse envelope whose Data is re-parsed into the
 * model type. Delete is the exception: it reads only the envelope's code.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bat.Api.Models;
using Api.Common;
using Api.Common.Helpers;
using Bat.Api.Client.Definitions;
using Newtonsoft.Json;

namespace Bat.Api.Client
{
	public class DeviceApi : CommonApi, IDeviceApi
	{
		#region HTTP Paths

		/// <summary>
		/// Collection path, used for listing and for creating devices.
		/// </summary>
		private const string PathDevice = "/device";
		/// <summary>
		/// The {deviceId} placeholder is filled from the PathParameters entry with the same key.
		/// </summary>
		private const string PathDeviceById = "/device/{deviceId}";
		/// <summary>
		/// Separate sync endpoint; it shares the deviceId placeholder name, so the same
		/// PathParameters key fills it.
		/// </summary>
		private const string PathDeviceSynchronize = "/device/sync/{deviceId}";

		#endregion HTTP Paths

		#region Configuration

		public DeviceApi(string basePath)
			: base(basePath)
		{ }

		public DeviceApi(Configuration configuration = null)
			: base(configuration)
		{ }

		#endregion Configuration

		#region Definition Members

		/// <summary>
		/// Overload by id; the parameterless-id overload further down lists devices instead.
		/// </summary>
		public Device DeviceGet(Guid deviceId, string expand = null)
		{
			return DeviceGetWithHttpInfo(deviceId, expand).Data;
		}

		public ApiResponse<Device> DeviceGetWithHttpInfo(Guid deviceId, string expand = null)
		{
			// Blocks on the async call, and exceptions surface unwrapped through
			// GetAwaiter().GetResult().
			return DeviceGetWithHttpInfoAsync(deviceId, expand).GetAwaiter().GetResult();
		}

		public async Task<Device> DeviceGetAsync(Guid deviceId, string expand = null)
		{
			return (await DeviceGetWithHttpInfoAsync(deviceId, expand)).Data;
		}

		public async Task<ApiResponse<Device>> DeviceGetWithHttpInfoAsync(Guid deviceId, string expand = null)
		{
			InitParameters();

			// ParameterToString turns the Guid into the text placed into the path template.
			PathParameters.Add("deviceId", Configuration.ApiClient.ParameterToString(deviceId)); // path parameter

			// Expand is optional and defaults to null; it is handed to the base helper unchanged.
			AddExpandParameter(expand);

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathDeviceById, Method.GET, "DeviceGet");

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			// The envelope's Data is serialized back to text and parsed as a single Device.
			// Headers are flattened into a name-to-text dictionary.
			return new ApiResponse<Device>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<Device>(apiResponse.Data.ToString()));
		}

		/// <summary>
		/// List overload: hits the collection path instead of a single-device path, with optional
		/// filtering through QueryParams.
		/// </summary>
		public IEnumerable<Device> DeviceGet(QueryParams queryParams = null)
		{
			return DeviceGetWithHttpInfo(queryParams).Data;
		}

		public ApiResponse<IEnumerable<Device>> DeviceGetWithHttpInfo(QueryParams queryParams = null)
		{
			return DeviceGetWithHttpInfoAsync(queryParams).GetAwaiter().GetResult();
		}

		public async Task<IEnumerable<Device>> DeviceGetAsync(QueryParams queryParams = null)
		{
			return (await DeviceGetWithHttpInfoAsync(queryParams)).Data;
		}

		public async Task<ApiResponse<IEnumerable<Device>>> DeviceGetWithHttpInfoAsync(QueryParams queryParams = null)
		{
			InitParameters();

			// QueryParams may be null (the default); the base helper receives it as given.
			AddQueryParameters(queryParams);

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathDevice, Method.GET, "DeviceGet");

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			// Here Data is parsed as a JSON array into IEnumerable<Device> rather than a single
			// object.
			return new ApiResponse<IEnumerable<Device>>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<IEnumerable<Device>>(apiResponse.Data.ToString()));
		}

		public Device DevicePost(DeviceCreate body)
		{
			return DevicePostWithHttpInfo(body).Data;
		}

		public ApiResponse<Device> DevicePostWithHttpInfo(DeviceCreate body)
		{
			return DevicePostWithHttpInfoAsync(body).GetAwaiter().GetResult();
		}

		public async Task<Device> DevicePostAsync(DeviceCreate body)
		{
			return (await DevicePostWithHttpInfoAsync(body)).Data;
		}

		public async Task<ApiResponse<Device>> DevicePostWithHttpInfoAsync(DeviceCreate body)
		{
			// verify the required parameter 'body' is set
			if (body == null)
			{
				// A null body is rejected before any request state is touched, with BadRequestCode
				// and a message naming body, DeviceApi and DevicePost.
				throw new ApiException(global::Api.Common.BaseApi.BadRequestCode, String.Format(System.Globalization.CultureInfo.CurrentCulture, global::Api.Common.Properties.Resources.MissingRequiredParameter, "body", "DeviceApi", "DevicePost"));
			}

			InitParameters();

			// A byte array would go out raw; any other body is serialized by ApiClient.
			object postBody = body.GetType() != typeof(byte[]) ? ApiClient.Serialize(body) : body;

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathDevice, Method.POST, "DevicePost", postBody);

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			return new ApiResponse<Device>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<Device>(apiResponse.Data.ToString()));
		}

		/// <summary>
		/// Replaces the device at deviceId with body; the id travels in the path, not only in the
		/// body.
		/// </summary>
		public Device DevicePut(Guid deviceId, Device body)
		{
			return DevicePutWithHttpInfo(deviceId, body).Data;
		}

		public ApiResponse<Device> DevicePutWithHttpInfo(Guid deviceId, Device body)
		{
			return DevicePutWithHttpInfoAsync(deviceId, body).GetAwaiter().GetResult();
		}

		public async Task<Device> DevicePutAsync(Guid deviceId, Device body)
		{
			return (await DevicePutWithHttpInfoAsync(deviceId, body)).Data;
		}

		public async Task<ApiResponse<Device>> DevicePutWithHttpInfoAsync(Guid deviceId, Device body)
		{
			// verify the required parameter 'body' is set
			if (body == null)
			{
				throw new ApiException(global::Api.Common.BaseApi.BadRequestCode, String.Format(System.Globalization.CultureInfo.CurrentCulture, global::Api.Common.Properties.Resources.MissingRequiredParameter, "body", "DeviceApi", "DevicePut"));
			}

			InitParameters();

			// The path parameter is added after InitParameters, matching the order used by the
			// other id-based calls.
			PathParameters.Add("deviceId", Configuration.ApiClient.ParameterToString(deviceId)); // path parameter

			// Serialized the same way as in DevicePost before authentication and the request.
			object postBody = body.GetType() != typeof(byte[]) ? ApiClient.Serialize(body) : body;

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathDeviceById, Method.PUT, "DevicePut", postBody);

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			return new ApiResponse<Device>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<Device>(apiResponse.Data.ToString()));
		}

		/// <summary>
		/// Returns a flag rather than a model, since no device is parsed from the delete response.
		/// </summary>
		public bool DeviceDelete(Guid deviceId)
		{
			return DeviceDeleteWithHttpInfo(deviceId).Data;
		}

		public ApiResponse<bool> DeviceDeleteWithHttpInfo(Guid deviceId)
		{
			return DeviceDeleteWithHttpInfoAsync(deviceId).GetAwaiter().GetResult();
		}

		public async Task<bool> DeviceDeleteAsync(Guid deviceId)
		{
			return (await DeviceDeleteWithHttpInfoAsync(deviceId)).Data;
		}

		public async Task<ApiResponse<bool>> DeviceDeleteWithHttpInfoAsync(Guid deviceId)
		{
			InitParameters();

			PathParameters.Add("deviceId", Configuration.ApiClient.ParameterToString(deviceId)); // path parameter

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathDeviceById, Method.DELETE, "DeviceDelete");

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			// Success comes from the envelope: Data is true only when its Code equals OkCode. For
			// example, any other code gives false while status and headers are still returned.
			return new ApiResponse<bool>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				apiResponse.Code == global::Api.Common.BaseApi.OkCode);
		}

		/// <summary>
		/// Sends DeviceSync state for one device to the sync path and returns the server's
		/// DeviceSync.
		/// </summary>
		public DeviceSync DeviceSynchronizePut(Guid deviceId, DeviceSync body)
		{
			return DeviceSynchronizePutWithHttpInfo(deviceId, body).Data;
		}

		public ApiResponse<DeviceSync> DeviceSynchronizePutWithHttpInfo(Guid deviceId, DeviceSync body)
		{
			return DeviceSynchronizePutWithHttpInfoAsync(deviceId, body).GetAwaiter().GetResult();
		}

		public async Task<DeviceSync> DeviceSynchronizePutAsync(Guid deviceId, DeviceSync body)
		{
			return (await DeviceSynchronizePutWithHttpInfoAsync(deviceId, body)).Data;
		}

		public async Task<ApiResponse<DeviceSync>> DeviceSynchronizePutWithHttpInfoAsync(Guid deviceId, DeviceSync body)
		{
			// verify the required parameter 'body' is set
			if (body == null)
			{
				// A null body is rejected up front, like the other write operations, naming
				// DeviceSynchronizePut in the message.
				throw new ApiException(global::Api.Common.BaseApi.BadRequestCode, String.Format(System.Globalization.CultureInfo.CurrentCulture, global::Api.Common.Properties.Resources.MissingRequiredParameter, "body", "DeviceApi", "DeviceSynchronizePut"));
			}

			InitParameters();

			PathParameters.Add("deviceId", Configuration.ApiClient.ParameterToString(deviceId)); // path parameter

			// Same body handling as the other writes before the request goes to the sync path.
			object postBody = body.GetType() != typeof(byte[]) ? ApiClient.Serialize(body) : body;

			AddOAuth2Authentication();


			// make the HTTP request
			IRestResponse response = await MakeRequestAsync(PathDeviceSynchronize, Method.PUT, "DeviceSynchronizePut", postBody);

			// Instance a generic API Response object to get values from server response
			var apiResponse = (ApiResponse)Configuration.ApiClient.Deserialize(response, typeof(ApiResponse));

			// The response Data is parsed back into DeviceSync, so the caller gets the server's
			// sync state, not the object it sent.
			return new ApiResponse<DeviceSync>((int)response.StatusCode,
				apiResponse.Message,
				response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()),
				JsonConvert.DeserializeObject<DeviceSync>(apiResponse.Data.ToString()));
		}

		#endregion Definition Members
	}
}
