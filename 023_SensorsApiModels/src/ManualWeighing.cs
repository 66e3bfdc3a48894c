using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sensors.Api.Models
{
    /// <summary>
    /// A ManualWeighing
    /// </summary>
    [DataContract]
    public record ManualWeighing
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ManualWeighing()
        {
            // Starts empty for new instances only. Count, Average, Sigma, Cv and Uniformity are
            // stored as received and nothing here keeps them in step with Samples, so they may
            // disagree. Record equality compares Samples by reference, so equal copies with
            // separate lists are unequal.
            this.Samples = new  List<global::Api.Common.Models.Sample>();
        }

        /// <summary>
        /// name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The time the weighing started
        /// </summary>
        [DataMember(Name = "weighingStarted")]
        public DateTime WeighingStarted { get; set; }

        /// <summary>
        /// count
        /// </summary>
        [DataMember(Name = "count")]
        public int Count { get; set; }

        /// <summary>
        /// average
        /// </summary>
        [DataMember(Name = "average")]
        public double Average { get; set; }

        /// <summary>
        /// sigma
        /// </summary>
        [DataMember(Name = "sigma")]
        public double Sigma { get; set; }

        /// <summary>
        /// cv
        /// </summary>
        [DataMember(Name = "cv")]
        public double Cv { get; set; }

        /// <summary>
        /// uniformity
        /// </summary>
        [DataMember(Name = "uniformity")]
        public double Uniformity { get; set; }

        /// <summary>
        /// sorting
        /// </summary>
        [DataMember(Name = "sorting")]
        public string Sorting { get; set; }

        /// <summary>
        /// samples
        /// </summary>
        [DataMember(Name = "samples")]
        public ICollection<global::Api.Common.Models.Sample> Samples { get; set; }
  }
}
