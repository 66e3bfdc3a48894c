using Api.Common.Models.Extensions;
using Bat.Api.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Value-equality model for one weight reading taken by a device. Equality covers all six data
    /// members.
    /// </summary>
    [DataContract]
    public class DeviceSample : IEquatable<DeviceSample>
    {
        /// <summary>
        /// Gets or Sets DateTime
        /// </summary>
        [DataMember(Name = "dateTime")]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or Sets Weight
        /// </summary>
        [DataMember(Name = "weight")]
        public int Weight { get; set; }

        /// <summary>
        /// Gets or Sets Category
        /// </summary>
        [DataMember(Name = "category")]
        public string Category { get; set; }

        /// <summary>
        /// Gets or Sets DeviceId
        /// </summary>
        [DataMember(Name = "deviceId")]
        public Guid? DeviceId { get; set; }

        /// <summary>
        /// Gets or Sets Type
        /// </summary>
        [DataMember(Name = "type")]
        public SampleType Type { get; set; }

        /// <summary>
        /// Gets or Sets FlockDay
        /// </summary>
        [DataMember(Name = "flockDay")]
        public int? FlockDay { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class DeviceSample {");
            sb.AppendLine($"{nameof(DateTime)}: {DateTime}");
            sb.AppendLine($"{nameof(Weight)}: {Weight}");
            sb.AppendLine($"{nameof(Category)}: {Category}");
            sb.AppendLine($"{nameof(DeviceId)}: {DeviceId}");
            sb.AppendLine($"{nameof(Type)}: {Type}");
            sb.AppendLine($"{nameof(FlockDay)}: {FlockDay}");
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The exact runtime type match means a subclass instance never equals a base
            // DeviceSample, which keeps equality symmetric.
            return input != null && input.GetType() == GetType() && Equals((DeviceSample)input);
        }

        /// <summary>
        /// Returns true if Member instances are equal        
        /// </summary> 
        /// <param name="other">Instance of Member to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(DeviceSample other)
        {
            // This goes through operator ==, which delegates to the static object.Equals, so the
            // null test does not call this method again.
            if (other == null)
                return false;

            // The reference check returns early for the same instance before any field is
            // compared.
            return (
                ReferenceEquals(this, other) ||
                (
                    DateTime.IsEqual(other.DateTime) &&
                    Weight.IsEqual(other.Weight) &&
                    Category.IsEqual(other.Category) &&
                    DeviceId.IsEqual(other.DeviceId) &&
                    Type.IsEqual(other.Type) &&
                    FlockDay.IsEqual(other.FlockDay)
                )
            );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The hash is allowed to wrap. For example, 41 * 59 = 2419, and a few more
            // multiplications by 59 pass int.MaxValue.
            unchecked // overflow is fine
            {
                int hashCode = 41;

                hashCode = (hashCode * 59) + DateTime.GetHashCode();

                hashCode = (hashCode * 59) + Weight.GetHashCode();
                // Null Category and empty DeviceId or FlockDay are skipped instead of being mixed
                // in, so instances that are equal with the same fields missing still hash alike.
                if (Category != null)
                    hashCode = (hashCode * 59) + Category.GetHashCode();
                if (DeviceId.HasValue)
                    hashCode = (hashCode * 59) + DeviceId.GetHashCode();
                // Type is always mixed in because it is a non-nullable enum. Its position in the
                // sequence affects the result, so keep this order when adding fields.
                hashCode = (hashCode * 59) + Type.GetHashCode();
                if (FlockDay.HasValue)
                    hashCode = (hashCode * 59) + FlockDay.GetHashCode();

                return hashCode;
            }
        }

        #region Operators

        public static bool operator ==(DeviceSample left, DeviceSample right)
        {
            // Two null operands are equal and a single null is unequal. Otherwise the comparison
            // reaches the virtual Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(DeviceSample left, DeviceSample right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
