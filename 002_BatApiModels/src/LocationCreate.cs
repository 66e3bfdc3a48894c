using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;

namespace Bat.Api.Models
{
    /// <summary>
    /// Location model with data for insertion in database
    /// </summary>
    [DataContract]
    public class LocationCreate : IEquatable<LocationCreate>
    {
        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        /// <value>Name</value>
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the FarmId
        /// </summary>
        /// <value>FarmId</value>
        [Required]
        [DataMember(Name = "farmId")]
        public Guid FarmId { get; set; }

        /// <summary>
        /// Gets or sets the Farm
        /// </summary>
        /// <value>Farm</value>
        [DataMember(Name = "farm", EmitDefaultValue = false)]
        public Farm Farm { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class LocationCreate {");
            sb.Append(ToInternalString());
            sb.AppendLine("}");

            return sb.ToString();
        }

        /// <summary>
        /// Add all properties to string builder
        /// </summary>
        /// <returns>String builder</returns>
        protected string ToInternalString()
        {
            var sb = new StringBuilder();
            // Lines are tab-indented so they nest under the class header written by ToString here
            // and in Location.
            sb.AppendLine("\tName: " + Name);
            sb.AppendLine($"\t{nameof(FarmId)}: {FarmId}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // Serialization is indented, and it runs on the runtime type, so a Location instance
            // emits its own members as well.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            // The runtime type check makes a LocationCreate unequal to any derived Location, even
            // when Name and FarmId agree.
            return obj != null && obj.GetType() == GetType() && Equals((LocationCreate)obj);
        }

        /// <summary>
        /// Returns true if LocationCreate instances are equal
        /// </summary>
        /// <param name="other">Instance of LocationCreate to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(LocationCreate other)
        {
            if (other == null)
                return false;

            // Only Name and FarmId decide equality; Farm is ignored, so two instances with
            // different Farm objects but the same identifiers are equal.
            return ReferenceEquals(this, other) || 
                   (Name.IsEqual(other.Name) &&
                    FarmId.IsEqual(other.FarmId));
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The seed 41 and multiplier 59 mix the fields in order, and a null Name skips its
                // step so the next value is 41 * 59 plus the FarmId hash.
                int hashCode = 41;
                if (Name != null){ hashCode = hashCode * 59 + Name.GetHashCode(); }
                // FarmId is a value type and always contributes, matching its comparison in
                // Equals.
                hashCode = hashCode * 59 + FarmId.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(LocationCreate left, LocationCreate right)
        {
            // Both null gives true, one null gives false, and otherwise the virtual Equals(object)
            // decides.
            return Equals(left, right);
        }

        public static bool operator !=(LocationCreate left, LocationCreate right)
        {
            return !Equals(left, right);
        }
    }
}
