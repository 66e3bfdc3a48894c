using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Bat.Api.Models
{
    /// <inheritdoc cref="FlockCreate" />
    /// A stored flock
    [DataContract]
    public class Flock : FlockCreate
    {
        /// <summary>
        /// Unlike DeviceCreate's Id, this Id is not nullable and is always written.
        /// </summary>
        [Required]
        [DataMember(Name = "id")]
        public Guid Id { get; set; }
    }
}
