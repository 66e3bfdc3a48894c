using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Api.Common.Models.Extensions;

namespace Api.Common.Models
{
    /// <summary>
    /// The Sample model contains all the information needed to build a sample, as well as, display a weighing curve.
    /// </summary>
    [DataContract]
    public class Sample: IEquatable<Sample>
    {

        /// <summary>
        /// Gets or Sets DateTime
        /// </summary>
        [DataMember(Name="dateTime")]
        public System.DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or Sets Weight
        /// </summary>
        [DataMember(Name="weight")]
        public int Weight { get; set; }

        /// <summary>
        /// Gets or Sets Flag
        /// </summary>
        [DataMember(Name="flag")]
        public string Flag { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // DateTime and Weight are formatted with the current culture, so the output differs
            // between machines. A null Flag prints as nothing after its label.
            var sb = new StringBuilder();
            sb.AppendLine("class Sample {");
            sb.AppendLine($"DateTime: {DateTime}");
            sb.AppendLine($"Weight: {Weight}");
            sb.AppendLine("Flag: " + Flag);
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            // Only the exact runtime type can match, so a derived instance is never equal through
            // this overload.
            if (obj is null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            // The cast cannot fail because the runtime types were just found to be the same.
            return Equals((Sample)obj);
        }

        /// <summary>
        /// Returns true if Sample instances are equal
        /// </summary>
        /// <param name="other">Instance of Sample to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(Sample other)
        {
            // This is reference identity, or DateTime, Weight and Flag all matching, because &&
            // binds before ||. This overload does not check the runtime type.
            if (other is null)
                return false;
            
            return 
                object.ReferenceEquals(this, other) ||
                (
                    DateTime.IsEqual(other.DateTime)
                ) && 
                (
                    Weight.IsEqual(other.Weight)
                ) && 
                (
                    Flag.IsEqual(other.Flag)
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
                hashCode = hashCode * 59 + DateTime.GetHashCode();
                hashCode = hashCode * 59 + Weight.GetHashCode();
                // A null Flag adds nothing and is not dereferenced. All three inputs are settable,
                // so change them only while the sample is outside hash-based collections.
                if (Flag != null)
                    hashCode = hashCode * 59 + Flag.GetHashCode();
                return hashCode;
            }
        }

        #region Operators

        /// <summary>
        /// Equals
        /// </summary>
        public static bool operator ==(Sample left, Sample right)
        {
            // Resolves to the static object.Equals: true for two nulls or the same reference,
            // false when one side is null, and otherwise the exact-type override.
            return Equals(left, right);
        }

        /// <summary>
        /// Not Equals
        /// </summary>
        public static bool operator !=(Sample left, Sample right)
        {
            return !Equals(left, right);
        }

        #endregion Operators
    }
}
