namespace Api.Common
{
    /// <summary>
    /// Where and how an API is called: base address, OAuth2 access token and timeout.
    /// </summary>
    public class Configuration
    {
        private ApiClient apiClient;

        public Configuration()
        {
            BasePath = DefaultAddress;
        }

        /// <summary>
        /// The base address a new configuration starts with.
        /// </summary>
        public static string DefaultAddress { get; set; }

        /// <summary>
        /// The configuration of API classes created without one.
        /// </summary>
        public static Configuration Default { get; set; } = new Configuration();

        public string BasePath { get; set; }

        /// <summary>
        /// Sent as a bearer token by calls that need OAuth2.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Request timeout in milliseconds.
        /// </summary>
        public int Timeout { get; set; } = 100000;

        public ApiClient ApiClient => apiClient ?? (apiClient = new ApiClient(this));
    }
}
