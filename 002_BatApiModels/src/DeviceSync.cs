using System;
using System.Runtime.Serialization;

namespace Bat.Api.Models
{
    /// <summary>
    /// What a collector synchronizes of a device it holds: its name and parent.
    /// </summary>
    [DataContract]
    public class DeviceSync
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "parentId", EmitDefaultValue = false)]
        public Guid? ParentId { get; set; }
    }
}
