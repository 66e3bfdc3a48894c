using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// BAT type 1: this batch data contains (a collection of) ManualWeighingDatas
    /// </summary>
    [DataContract]
    public record Bat1Data
    {
        /// <summary>
        /// ctor
        /// </summary>
        public Bat1Data()
        {
            // Gives a new instance an empty list so callers can add files without a null check. A
            // serializer that skips constructors, such as DataContractSerializer, leaves Files
            // null when "files" is absent, and the public setter also accepts null.
            this.Files = new List<ManualWeighing>();
        }

        /// <summary>
        /// The hardware serial number of the device that has uploaded this data.
        /// </summary>
        [DataMember(Name = "serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The 3-letter country code associated with the device that has uploaded this data.
        /// </summary>
        [DataMember(Name = "country")]
        public string Country { get; set; }

        /// <summary>
        /// The company associated with the device that has uploaded this data.
        /// </summary>
        [DataMember(Name = "companyId")]
        public string CompanyId { get; set; }

        /// <summary>
        /// The name of the scale that uploaded this data.
        /// </summary>
        [DataMember(Name = "scaleName")]
        public string ScaleName { get; set; }

        /// <summary>
        /// The ManualWeighing data
        /// </summary>
        [DataMember(Name = "files")]
        public ICollection<ManualWeighing> Files { get; set; }
    }
}
