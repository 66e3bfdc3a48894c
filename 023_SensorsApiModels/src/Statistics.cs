using System;
using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// The statistics of one day of a platform
    /// </summary>
    [DataContract]
    public record Statistics
    {
        /// <summary>
        /// A ushort, so day numbers range from 0 to 65535.
        /// </summary>
        [DataMember(Name = "dayNumber")]
        public ushort DayNumber { get; set; }

        [DataMember(Name = "dateOfTheDay")]
        public DateTime DateOfTheDay { get; set; }

        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "average")]
        public int Average { get; set; }

        [DataMember(Name = "gain")]
        public int Gain { get; set; }

        [DataMember(Name = "target")]
        public int Target { get; set; }

        [DataMember(Name = "sigma")]
        public int Sigma { get; set; }

        /// <summary>
        /// Cv is the only fractional value here; the weights are whole numbers.
        /// </summary>
        [DataMember(Name = "cv")]
        public float Cv { get; set; }

        /// <summary>
        /// A byte, so uniformity ranges from 0 to 255.
        /// </summary>
        [DataMember(Name = "uniformity")]
        public byte Uniformity { get; set; }

        /// <summary>
        /// Sex travels as a string, not as an enum.
        /// </summary>
        [DataMember(Name = "sex")]
        public string Sex { get; set; }
    }
}
