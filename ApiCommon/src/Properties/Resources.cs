using System.Resources;

namespace Api.Common.Properties
{
    /// <summary>
    /// The library's texts (Resources.resx).
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("Api.Common.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Looked up by the property's name in the current UI culture; null when the resources hold
        /// no such entry.
        /// </summary>
        public static string MissingRequiredParameter => resourceManager.GetString(nameof(MissingRequiredParameter));
    }
}
