using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Bat.Api.Models
{
    /// <summary>
    /// Model to create a flock
    /// </summary>
    [DataContract]
    public class FlockCreate
    {
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
