using System;
using System.Runtime.Serialization;
using Api.Common.Models;

namespace Bat.Api.Models
{
    /// <summary>
    /// One day's statistics of a device, with the device, flock and location they belong to.
    /// </summary>
    [DataContract]
    public class DailyStatistic : DailyStats
    {
        [DataMember(Name = "deviceId", EmitDefaultValue = false)]
        public Guid? DeviceId { get; set; }

        [DataMember(Name = "flockId", EmitDefaultValue = false)]
        public Guid? FlockId { get; set; }

        [DataMember(Name = "locationId", EmitDefaultValue = false)]
        public Guid? LocationId { get; set; }
    }
}
