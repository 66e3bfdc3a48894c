using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Api.Common.Models.Extensions;

namespace Api.Common.Models
{
    /// <summary>
    /// The points of the target curve
    /// </summary>
    [DataContract]
    public class CurvePoint: IEquatable<CurvePoint>, IValidatableObject
    {

        /// <summary>
        /// Gets or Sets Day
        /// </summary>
        [DataMember(Name="day")]
        public int Day { get; set; }

        /// <summary>
        /// Gets or Sets Weight
        /// </summary>
        [DataMember(Name="weight")]
        public int Weight { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Labels come from nameof, so renaming a property renames its label. Values are
            // tab-indented, unlike the other models.
            var sb = new StringBuilder();
            sb.AppendLine("class /CurvePoint {");
            sb.AppendLine($"\t{ nameof(Day) }: { Day }");
            sb.AppendLine($"\t{ nameof(Weight) }: { Weight }");
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // Newtonsoft honours [DataContract], so only [DataMember] properties are written,
            // under the names "day" and "weight".
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            // The exact runtime type is required, so a derived instance never matches through this
            // overload.
            if (obj is null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            return Equals((CurvePoint)obj);
        }

        /// <summary>
        /// Returns true if CurvePoint instances are equal
        /// </summary>
        /// <param name="other">Instance of CurvePoint to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(CurvePoint other)
        {
            // This is reference identity, or both Day and Weight matching, because && binds before
            // ||.
            if (other is null)
                return false;
            
            return 
                object.ReferenceEquals(this, other) ||
                (
                    Day.IsEqual(other.Day)
                ) && 
                (
                    Weight.IsEqual(other.Weight)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Overflow is fine, just wrap
            unchecked
            {
                // Int32.GetHashCode returns the value itself, so Day 1 and Weight 2 give (41 * 59
                // + 1) * 59 + 2 = 142782. Both fields are settable, so changing a point held in a
                // hash-based collection breaks lookups.
                var hashCode = 41;
                hashCode = hashCode * 59 + Day.GetHashCode();
                hashCode = hashCode * 59 + Weight.GetHashCode();
                return hashCode;
            }
        }

        #region Operators

#pragma warning disable 1591

        public static bool operator ==(CurvePoint left, CurvePoint right)
        {
            // Goes through the static object.Equals, so null operands do not throw and two nulls
            // compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(CurvePoint left, CurvePoint right)
        {
            return !Equals(left, right);
        }

#pragma warning restore 1591

        #endregion Operators

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        public IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> Validate(ValidationContext validationContext)
        {
            // Day (int) maximum
            if(Day > (int)999)
            {
                // The bounds are inclusive: Day runs from 0 to 999 and Weight from 0 to 99999. The
                // member name strings must match the property names so each message attaches to
                // the right field.
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Invalid value for Day, must be a value less than or equal to 999.", new [] { "Day" });
            }

            // Day (int) minimum
            if(Day < (int)0)
            {
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Invalid value for Day, must be a value greater than or equal to 0.", new [] { "Day" });
            }

            // Weight (int) maximum
            if(Weight > (int)99999)
            {
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Invalid value for Weight, must be a value less than or equal to 99999.", new [] { "Weight" });
            }

            // Weight (int) minimum
            if(Weight < (int)0)
            {
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Invalid value for Weight, must be a value greater than or equal to 0.", new [] { "Weight" });
            }

            // This is an iterator, so no check runs until the result is enumerated. A valid point
            // yields an empty sequence. At most one message comes per field, because a value
            // cannot break both its minimum and its maximum.
            yield break;
        }
    }
}
