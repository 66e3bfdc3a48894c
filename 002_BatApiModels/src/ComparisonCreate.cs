using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Api.Common.Models;
using Api.Common.Models.Extensions;

namespace Bat.Api.Models
{
    /// <summary>
    /// A new flock/bird comparison
    /// </summary>
    [DataContract]
    public class ComparisonCreate : IEquatable<ComparisonCreate>
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }

        ///<summary>
        /// Optional. The initially selected bird for the comparison
        ///</summary>
        [DataMember(Name = "birdId", EmitDefaultValue = false)]
        public Guid? BirdId { get; set; }

        ///<summary>
        /// Gets or sets the user identifier.
        ///</summary>
        ///<value>The user identifier.</value>
        [DataMember(Name = "userId", EmitDefaultValue = false)]
        public Guid? UserId { get; set; }

        /// <summary>
        /// Gets or sets the selected flocks.
        /// </summary>
        /// <value>The selected flocks.</value>
        [DataMember(Name = "selectedFlocks", EmitDefaultValue = false)]
        public ICollection<ComparisonFlock> SelectedFlocks { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("class ComparisonCreate {");
            // ToInternalString is shared with Comparison, which wraps the same field lines in its
            // own class header and adds Id.
            sb.Append(ToInternalString());
            sb.AppendLine("}");

            return sb.ToString();
        }

        /// <summary>
        /// Returns a string presentation
        /// </summary>
        /// <returns>Simple string presentation of the object</returns>
        protected string ToInternalString()
        {
            var sb = new StringBuilder();
                sb.AppendLine($"Name: {Name}");
                sb.AppendLine($"{nameof(BirdId)}: {BirdId}");
                sb.AppendLine($"{nameof(UserId)}: {UserId}");
                // An interpolated collection prints its type name, not its items, so the flock
                // details do not show up in this text.
                sb.AppendLine($"{nameof(SelectedFlocks)}: {SelectedFlocks}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns a JSON presentation
        /// </summary>
        /// <returns>JSON presentation of the object</returns>
        public string ToJson()
        {
            // Newtonsoft honours the DataContract and DataMember attributes, so the JSON uses the
            // lower-case member names, and members with EmitDefaultValue set to false are left out
            // when they are null.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Comparing runtime types keeps equality symmetric between this class and Comparison.
            // Without this check, base.Equals(derived) could return true while
            // derived.Equals(base) returns false.
            if (obj.GetType() != GetType())
                return false;
            return Equals((ComparisonCreate) obj);
        }

        /// <summary>
        /// Returns true if ComparisonCreate instances are equal
        /// </summary>
        /// <param name="other">Instance of ComparisonCreate to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(ComparisonCreate other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // The outcome for null fields depends on IsEqual. A null SelectedFlocks is treated
            // however that helper treats a null collection compared with an empty one.
            return
                Name.IsEqual(other.Name) &&
                BirdId.IsEqual(other.BirdId) &&
                UserId.IsEqual(other.UserId) &&
                SelectedFlocks.IsEqual(other.SelectedFlocks);
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The pattern starts from 41 and multiplies by 59 for each non-null field. For
                // example, if only Name is set with hash h, the result is 41*59 + h, which is 2419
                // + h, wrapping on overflow.
                var hash = 41;

                if (Name != null)
                    hash = (hash * 59) + Name.GetHashCode();
                // A null nullable Guid is skipped rather than hashed, so an unset BirdId and an
                // unset UserId add nothing to the result.
                if (BirdId != null)
                    hash = (hash * 59) + BirdId.GetHashCode();
                if (UserId != null)
                    hash = (hash * 59) + UserId.GetHashCode();
                // This uses the collection's own GetHashCode. For most collection types that is
                // reference identity, so two equal lists of flocks can give different hashes
                // unless IsEqual compares by reference too.
                if (SelectedFlocks != null)
                    hash = (hash * 59) + SelectedFlocks.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Equals operator
        /// </summary>
        /// <param name="left">Left opreand</param>
        /// <param name="right">Right operand</param>
        /// <returns>Boolean</returns>
        public static bool operator ==(ComparisonCreate left, ComparisonCreate right)
        {
            // Both sides may be null. The static object.Equals handles null before it dispatches
            // to the virtual Equals(object).
            return Equals(left, right);
        }

        /// <summary>
        /// Not equals operator
        /// </summary>
        /// <param name="left">Left opreand</param>
        /// <param name="right">Right operand</param>
        /// <returns>Boolean</returns>
        public static bool operator !=(ComparisonCreate left, ComparisonCreate right)
        {
            return !Equals(left, right);
        }
    }
}
