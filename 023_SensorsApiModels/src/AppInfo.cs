using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// The application of a heartbeat
    /// </summary>
    [DataContract]
    public record AppInfo
    {
        /// <summary>
        /// DataMember names are the JSON keys, so renaming a property leaves them unchanged.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "localization")]
        public string Localization { get; set; }
    }
}
