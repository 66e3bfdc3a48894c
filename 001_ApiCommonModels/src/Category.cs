using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Api.Common.Models.Extensions;

namespace Api.Common.Models
{
    /// <summary>
    /// The category model contains all the information needed to build the categories in the app.
    /// </summary>
    [DataContract]
    public class Category: IEquatable<Category>
    {

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [DataMember(Name="name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets LowLimit
        /// </summary>
        [DataMember(Name="lowLimit")]
        public double LowLimit { get; set; }

        /// <summary>
        /// Gets or Sets HighLimit
        /// </summary>
        [DataMember(Name="highLimit")]
        public double HighLimit { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Doubles are formatted with the current culture, so the decimal separator can differ
            // between machines. A null Name prints as nothing after its label.
            var sb = new StringBuilder();
            sb.AppendLine("class Category {");
            sb.AppendLine("Name: " + Name);
            sb.AppendLine($"LowLimit: {LowLimit}");
            sb.AppendLine($"HighLimit: {HighLimit}");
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
            // Only an object of exactly this runtime type can match, so a derived instance is
            // never equal through this overload, even with identical fields.
            if (obj is null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            // The cast cannot fail because the runtime types were just found to be the same.
            return Equals((Category)obj);
        }

        /// <summary>
        /// Returns true if Category instances are equal
        /// </summary>
        /// <param name="other">Instance of Category to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(Category other)
        {
            // && binds tighter than ||, so this is reference identity or all three fields
            // matching. Unlike the object overload, the typed overload does not check the runtime
            // type.
            if (other is null)
                return false;
            
            return 
                object.ReferenceEquals(this, other) ||
                (
                    Name.IsEqual(other.Name)
                ) && 
                (
                    LowLimit.IsEqual(other.LowLimit)
                ) && 
                (
                    HighLimit.IsEqual(other.HighLimit)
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
                // A null Name adds nothing to the hash and is not dereferenced. The hash is built
                // from settable properties, so changing a Category while it is a dictionary key or
                // set member makes it unfindable.
                if (Name != null)
                    hashCode = hashCode * 59 + Name.GetHashCode();
                hashCode = hashCode * 59 + LowLimit.GetHashCode();
                hashCode = hashCode * 59 + HighLimit.GetHashCode();
                return hashCode;
            }
        }

        #region Operators

        /// <summary>
        /// Equals
        /// </summary>
        public static bool operator ==(Category left, Category right)
        {
            // Resolves to the static object.Equals: true when both sides are null or the same
            // reference, false when only one is null, and otherwise the exact-type override above.
            return Equals(left, right);
        }

        /// <summary>
        /// Not Equals
        /// </summary>
        public static bool operator !=(Category left, Category right)
        {
            return !Equals(left, right);
        }

        #endregion Operators
    }
}
