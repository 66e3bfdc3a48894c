using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// BAT connect: this batch data contains (a collection of) Platforms
    /// </summary>
    [DataContract]
    public record BatConnectData
    {
        /// <summary>
        /// ctor
        /// </summary>
        public BatConnectData()
        {
            // Starts empty for new instances only; a deserialized or reassigned value may still be
            // null.
            this.Platforms = new List<Platform>();
        }

        /// <summary>
        /// The hardware serial number of the device that has uploaded this data.
        /// </summary>
        [DataMember(Name = "serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Record equality compares this collection by reference, not by its contents.
        /// </summary>
        [DataMember(Name = "platforms")]
        public ICollection<Platform> Platforms { get; set; }
  }
}
