// Stand-in for the sign-in service library Syvilin.Cognito.Service (the client of the cloud's OAuth2 sign-in
// service), which can't be had here. Written from its callers (026 WebApi): the refresh-token grant
// (POST <Domain>/oauth2/token, form grant_type=refresh_token, client_id, refresh_token) answers the new
// tokens as JSON; TokenHelper reads one of them. The sign-in address comes with the login (CognitoSettings).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Syvilin.Cognito.Service
{
    [DataContract]
    public class CognitoSettings
    {
        /// <summary>
        /// Base address of the sign-in service, e.g. https://auth.example.
        /// </summary>
        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string ClientId { get; set; }
    }

    public static class CognitoService
    {
        /// <summary>
        /// The tokens the sign-in service issues for the refresh token; empty when it refuses or can't be reached.
        /// </summary>
        public static async Task<IDictionary<string, string>> Oauth2RefreshTokensAsync(CognitoSettings settings, string refreshToken)
        {
            if (string.IsNullOrEmpty(settings?.Domain) || string.IsNullOrEmpty(refreshToken))
                return new Dictionary<string, string>();
            try
            {
                using (var client = new HttpClient())
                using (var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "client_id", settings.ClientId ?? string.Empty },
                    { "refresh_token", refreshToken }
                }))
                using (var response = await client.PostAsync(settings.Domain.TrimEnd('/') + "/oauth2/token", content).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return response.IsSuccessStatusCode
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(body) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is JsonException || e is TaskCanceledException)
            {
                return new Dictionary<string, string>();
            }
        }
    }

    public static class TokenHelper
    {
        public const string AccessTokenKey = "access_token";
        public const string IdTokenKey = "id_token";

        public static string ParseToken(IDictionary<string, string> tokens, string key) =>
            tokens != null && tokens.TryGetValue(key, out var token) ? token : null;
    }
}
