using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models;
using Api.Common.Models.Extensions;

namespace Bat.Api.Models
{
    /// <summary>
    /// A flock/bird comparison
    /// </summary>
    [DataContract]
    public class Comparison : ComparisonCreate, IEquatable<Comparison>
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [Required]
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the links.
        /// </summary>
        /// <value>The links.</value>
        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, string> Links { get; set; }

        /// <summary>
        ///     Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();

            // Id is written here because ToInternalString only covers the fields inherited from
            // ComparisonCreate, so the output shows Id first and then the shared fields.
            sb.AppendLine("class Comparison {");
            sb.AppendLine($"{nameof(Id)}: {Id}");
            sb.Append(ToInternalString());
            sb.AppendLine("}");

            return sb.ToString();
        }

        /// <summary>
        ///     Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // The exact runtime type must match, so a Comparison never equals a plain
            // ComparisonCreate with the same fields, even though Comparison derives from it.
            if (obj.GetType() != GetType())
                return false;
            return Equals((Comparison) obj);
        }

        /// <summary>
        ///     Returns true if Comparison instances are equal
        /// </summary>
        /// <param name="other">Instance of Comparison to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(Comparison other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Links is left out, so two comparisons that differ only in their links are equal. Id
            // is compared first, which settles most mismatches before the collections are
            // compared.
            return
                Id.IsEqual(other.Id) &&
                Name.IsEqual(other.Name) &&
                BirdId.IsEqual(other.BirdId) &&
                UserId.IsEqual(other.UserId) &&
                SelectedFlocks.IsEqual(other.SelectedFlocks);
        }

        /// <summary>
        ///     Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The base hash covers Name, BirdId, UserId and SelectedFlocks, and Id is mixed in
                // on top, so every field used by Equals except Links also feeds the hash.
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 59) + Id.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        ///     Equals operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>Boolean</returns>
        public static bool operator ==(Comparison left, Comparison right)
        {
            // This is the static object.Equals, which returns true when both sides are null and
            // false when only one is; otherwise it calls the virtual Equals(object) above.
            return Equals(left, right);
        }

        /// <summary>
        ///     Not equals operator
        /// </summary>
        /// <param name="left">Left operand</param>
        /// <param name="right">Right operand</param>
        /// <returns>Boolean</returns>
        public static bool operator !=(Comparison left, Comparison right)
        {
            return !Equals(left, right);
        }
    }
}
