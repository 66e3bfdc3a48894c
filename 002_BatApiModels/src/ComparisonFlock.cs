using System;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Api.Common.Models;
using Api.Common.Models.Extensions;

namespace Bat.Api.Models
{
    /// <summary>
    /// Flock for comparison
    /// </summary>
    [DataContract]
    public class ComparisonFlock : IEquatable<ComparisonFlock>
    {
        /// <summary>
        /// Gets or sets the flock identifier.
        /// </summary>
        /// <value>The flock identifier.</value>
        [DataMember(Name = "flockId")]
        public Guid FlockId { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [DataMember(Name = "color")]
        public string Color { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ComparisonFlock"/> is hidden.
        /// </summary>
        /// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
        [DataMember(Name = "hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("class ComparisonFlock {");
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
                // Color is printed as it stands, so a null Color gives an empty value after the
                // label.
                sb.AppendLine($"{nameof(FlockId)}: {FlockId}");
                sb.AppendLine($"Color: {Color}");
                sb.AppendLine($"{nameof(Hidden)}: {Hidden}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns a JSON presentation
        /// </summary>
        /// <returns>JSON presentation of the object</returns>
        public string ToJson()
        {
            // The FlockId, Color and Hidden members have no EmitDefaultValue setting, so all three
            // are always written, including a null color and a false hidden flag.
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
            // Matching exact types keeps equality symmetric if a subclass is ever compared with
            // this type.
            if (obj.GetType() != GetType())
                return false;
            return Equals((ComparisonFlock) obj);
        }

        /// <summary>
        /// Returns true if ComparisonFlock instances are equal
        /// </summary>
        /// <param name="other">Instance of ComparisonFlock to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(ComparisonFlock other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // All three fields take part, so the same flock with a different colour or visibility
            // counts as a different entry in a comparison's SelectedFlocks.
            return
                FlockId.IsEqual(other.FlockId) &&
                Color.IsEqual(other.Color) &&
                Hidden.IsEqual(other.Hidden);
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                var hash = 41;
                // FlockId and Hidden are value types and always contribute. Color is added last
                // and only when it is not null. For example, a null colour gives (41*59 + g)*59 +
                // b, where g is the Guid's hash and b is Hidden's hash, wrapping on overflow.
                hash = (hash * 59) + FlockId.GetHashCode();
                hash = (hash * 59) + Hidden.GetHashCode();
                // Skipping a null Color keeps the hash consistent with Equals, provided IsEqual
                // treats two null colours as equal.
                if (Color != null)
                    hash = (hash * 59) + Color.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Equals operator
        /// </summary>
        /// <param name="left">Left opreand</param>
        /// <param name="right">Right operand</param>
        /// <returns>Boolean</returns>
        public static bool operator ==(ComparisonFlock left, ComparisonFlock right)
        {
            // A null on either side is handled by the static object.Equals before it dispatches to
            // the virtual Equals(object).
            return Equals(left, right);
        }

        /// <summary>
        /// Not equals operator
        /// </summary>
        /// <param name="left">Left opreand</param>
        /// <param name="right">Right operand</param>
        /// <returns>Boolean</returns>
        public static bool operator !=(ComparisonFlock left, ComparisonFlock right)
        {
            return !Equals(left, right);
        }
    }
}
