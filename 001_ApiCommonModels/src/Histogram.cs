using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Text;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;

namespace Api.Common.Models
{ 
    /// <summary>
    /// Shape of one day's histogram. Steps maps an int key to an int value. Nothing here checks
    /// that its size matches StepsCount.
    /// </summary>
    [DataContract]
    public class Histogram : IEquatable<Histogram>
    {
        /// <summary>
        /// Gets or Sets StepSize
        /// </summary>
        [DataMember(Name="stepSize", EmitDefaultValue=false)]
        public int? StepSize { get; set; }

        /// <summary>
        /// Gets or Sets StepsCount
        /// </summary>
        [DataMember(Name="stepsCount", EmitDefaultValue=false)]
        public int? StepsCount { get; set; }

        /// <summary>
        /// parameter for the histogram graphic , should be relative to the mean of the data set
        /// </summary>
        /// <value>parameter for the histogram graphic , should be relative to the mean of the data set</value>
        [DataMember(Name="center", EmitDefaultValue=false)]
        public int? Center { get; set; }

        /// <summary>
        /// Gets or Sets Steps
        /// </summary>
        [DataMember(Name="steps", EmitDefaultValue=false)]
        public Dictionary<int, int> Steps { get; set; }


        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class Histogram {");
            sb.AppendLine(string.Format("\t{0}: {1}", "StepSize", StepSize));
            sb.AppendLine(string.Format("\t{0}: {1}", "StepsCount", StepsCount));
            sb.AppendLine(string.Format("\t{0}: {1}", "Center", Center));
            sb.AppendLine(string.Format("\t{0}: {1}", "Steps", Steps));
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is null) return false;
            // The runtime type must match exactly, as in DailyStats.
            return obj.GetType() == GetType() && Equals((Histogram)obj);
        }

        /// <summary>
        /// Returns true if Histogram instances are equal
        /// </summary>
        /// <param name="other">Instance of Histogram to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(Histogram other)
        {
            // A reference match short-circuits to true. Otherwise StepSize, StepsCount, Center and
            // Steps must all match.
            if (other is null) return false;
            return 
                (
                this == other || (StepSize == other.StepSize || StepSize.IsEqual(other.StepSize))
                && (StepsCount == other.StepsCount || StepsCount.IsEqual(other.StepsCount))
                && (Center == other.Center || Center.IsEqual(other.Center))
                && (Steps == other.Steps || Steps.IsEqual(other.Steps))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                var hashCode = 41;
                if (StepSize != null)
                {
                    hashCode = (hashCode * 59) + StepSize.GetHashCode();
                }
                if (StepsCount != null)
                {
                    hashCode = (hashCode * 59) + StepsCount.GetHashCode();
                }
                if (Center != null)
                {
                    hashCode = (hashCode * 59) + Center.GetHashCode();
                }
                // Dictionary does not override GetHashCode, so Steps contributes the hash of the
                // instance, not of its contents.
                if (Steps != null)
                {
                    hashCode = (hashCode * 59) + Steps.GetHashCode();
                }
                return hashCode;
            }
        }
    }
}
