using System;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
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
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class FeedbackApi : CommonApi, IFeedbackApi, IApiAccessor
    {
        /// <summary>
        /// Instantiate a FeedbackApi object with specific base path.
        /// </summary>
        /// <param name="basePath">The base path to use.</param>        
        public FeedbackApi(string basePath) : base(basePath)
        { }

        /// <summary>
        /// Instantiate a FeedbackApi object with specific configuration.
        /// </summary>
        /// <param name="configuration">An instance of a <see cref="Configuration"/>.</param>
        public FeedbackApi(Configuration configuration = null) : base(configuration)
        { }

        #region Public Methods

        #region FeedbackPost
        /// <summary>
        /// Submit user feedback.
        /// </summary>
        /// <param name="zipFile">Bug report</param>
        /// <returns>
        /// True if the feedback was successfully submitted.
        /// </returns>        
        public bool FeedbackPost(Stream zipFile)
        {
            // Returns only the success flag taken from the envelope code.
            return FeedbackPostWithHttpInfo(zipFile).Data;
        }

        /// <summary>
        /// Submit user feedback.
        /// </summary>
        /// <param name="zipFile">Bug report</param>
        /// <returns>
        /// ApiResponse of True if the feedback was successfully submitted.
        /// </returns>  
        public ApiResponse<bool> FeedbackPostWithHttpInfo(Stream zipFile)
        {
            // Synchronous wrapper over the asynchronous upload.
            return FeedbackPostWithHttpInfoAsync(zipFile)
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Submit user feedback asynchronously.
        /// </summary>
        /// <param name="zipFile">Bug report</param>
        /// <returns>
        /// Task of True if the feedback was successfully submitted.
        /// </returns>  
        public async Task<bool> FeedbackPostAsync(Stream zipFile)
        {
            // Unwraps to the success flag.
            ApiResponse<bool> localVarResponse =
                await FeedbackPostWithHttpInfoAsync(zipFile);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Submit user feedback
        /// </summary>
        /// <param name="zipFile">Bug report</param>
        /// <returns>
        /// Task of ApiResponse of True if the feedback was successfully submitted.
        /// </returns>  
        public async Task<ApiResponse<bool>> FeedbackPostWithHttpInfoAsync(Stream zipFile)
        {
            // verify the required parameter 'zipFile' is set
            if (zipFile == null)
            {
                // A null stream is rejected before the content type or any parameters are changed.
                throw new ApiException(
                    BadRequestCode,
                    String.Format(CultureInfo.CurrentCulture, Resources.MissingRequiredParameter,
                    "zipFile", "FeedbackApi", "FeedbackPost"));
            }
            
            // The upload is sent as a multipart form, the only content type offered here.
            string[] localVarHttpContentTypes = {
                "multipart/form-data"
            };
            // Set before InitParameters, so that reset must not clear the content type, or the
            // multipart setting would be lost.
            HttpContentType = ApiClient.SelectHeaderContentType(localVarHttpContentTypes);

            // Clears earlier parameters before the file part is added.
            InitParameters();

            // The form field name "zipFile" is the name the server reads the part from. The stream
            // is wrapped without being read here.
            FileParameters.Add(
                "zipFile", 
                ApiClient.ParameterToFile("zipFile", zipFile));            

            // Authentication is added after the file part, following the usual order.
            AddOAuth2Authentication();

            // No body object is passed; the payload travels only as the file parameter.
            IRestResponse localVarResponse = await MakeRequestAsync(
                "/feedback",
                Method.POST, 
                "FeedbackPost");
            // The reply is read through the same envelope as the other calls.
            var response = (ApiResponse)Configuration.ApiClient.Deserialize(
                localVarResponse, typeof(Bat.Api.Models.ApiResponse));

            // Success means the envelope code equals OkCode; a non-OK code gives false and does
            // not throw.
            return new ApiResponse<bool>(
               (int)localVarResponse.StatusCode,
               response.Message,
               localVarResponse.Headers.ToDictionary(
                   x => x.Name, x => x.Value.ToString()),
               response.Code == BaseApi.OkCode);
        }
        #endregion FeedbackPost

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
