using System;
using System.Runtime.Serialization;

namespace Bat.Api.Models
{
    /// <summary>
    /// The farm a location lies on.
    /// </summary>
    [DataContract]
    public class Farm
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
