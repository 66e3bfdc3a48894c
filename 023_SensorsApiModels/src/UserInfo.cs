using System;
using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// The machine and application a heartbeat comes from
    /// </summary>
    [DataContract]
    public record UserInfo
    {
        [DataMember(Name = "os")]
        public OSInfo Os { get; set; }

        [DataMember(Name = "app")]
        public AppInfo App { get; set; }

        [DataMember(Name = "hardwareId")]
        public Guid HardwareId { get; set; }
    }
}
