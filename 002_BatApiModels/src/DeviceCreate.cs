using System;
using System.Runtime.Serialization;
using Bat.Api.Models.Enums;

namespace Bat.Api.Models
{
    /// <summary>
    /// Model to create a device: a terminal, or a sensor under its terminal (parent) at a location.
    /// </summary>
    [DataContract]
    public class DeviceCreate
    {
        /// <summary>
        /// Given by the caller (a terminal's hardware id) or, when empty, by the server.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        [DataMember(Name = "type")]
        public DeviceType Type { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "parentId", EmitDefaultValue = false)]
        public Guid? ParentId { get; set; }

        [DataMember(Name = "locationId", EmitDefaultValue = false)]
        public Guid? LocationId { get; set; }
    }
}
