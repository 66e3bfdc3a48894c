using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// The operating system of a heartbeat
    /// </summary>
    [DataContract]
    public record OSInfo
    {
        /// <summary>
        /// Under DataContract only DataMember properties are serialized, each under the given name
        /// rather than the property's.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "edition")]
        public string Edition { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "localization")]
        public string Localization { get; set; }
    }
}
