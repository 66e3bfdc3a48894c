/*
 * Serializable record for one platform, holding an integer id plus statistics and samples under
 * the data member names "id", "statistics" and "samples".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// A platform
    /// </summary>
    [DataContract]
    public record Platform
    {
        /// <summary>
        /// ctor
        /// </summary>
        public Platform()
        {
            // Both collections start empty, so a Platform built through this constructor has no
            // null lists.
            this.Statistics = new List<Statistics>();
            this.Samples = new List<global::Api.Common.Models.Sample>();
        }

        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "statistics")]
        public ICollection<Statistics> Statistics { get; set; }

        [DataMember(Name = "samples")]
        public ICollection<global::Api.Common.Models.Sample> Samples { get; set; }
  }
}
