using Api.Common.Models;
using Api.Common.Models.Extensions;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// FileBase
    /// </summary>
    [DataContract]
    public abstract class FileBase : IEquatable<FileBase>
    {
        /// <summary>
        /// File name
        /// </summary>
        /// <value>File name</value>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets Note
        /// </summary>
        /// <value>Note</value>
        [DataMember(Name = "note", EmitDefaultValue = false)]
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the Created
        /// </summary>
        /// <value>Created</value>
        [DataMember(Name = "created", EmitDefaultValue = false)]
        public DateTime Created { get; set; }

        /// <summary>
        /// Gets or sets the WeighingConfig
        /// </summary>
        /// <value>WeighingConfig</value>
        [DataMember(Name = "weighingConfig", EmitDefaultValue = false)]
        public WeighingConfig WeighingConfig { get; set; }

        /// <summary>
        /// Add all properties to string builder
        /// </summary>
        /// <returns>String builder</returns>
        protected string ToInternalString()
        {
            // Each line is newline-terminated so that derived ToString methods can append their
            // own fields directly after this block.
            var sb = new StringBuilder();
            sb.AppendLine("Name: " + Name);
            sb.AppendLine("Note: " + Note);
            sb.AppendLine($"{nameof(Created)}: {Created}");
            sb.AppendLine($"{nameof(WeighingConfig)}: {WeighingConfig}");
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            // Requiring identical runtime types keeps comparisons symmetric across the derived
            // File and FileBasicInfo classes, which are never equal to each other.
            return obj != null && obj.GetType() == GetType() && Equals((FileBase)obj);
        }

        /// <summary>
        /// Returns true if FileBase instances are equal
        /// </summary>
        /// <param name="other">Instance of FileBase to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(FileBase other)
        {
            if (other == null)
                return false;

            // Only the four fields declared here take part; derived classes that add fields
            // compare them in their own Equals overloads.
            return ReferenceEquals(this, other) || 
                   (Name.IsEqual(other.Name) &&
                    Note.IsEqual(other.Note) &&
                    Created.IsEqual(other.Created) &&
                    WeighingConfig.IsEqual(other.WeighingConfig));
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The seed 41 and multiplier 59 combine field hashes in order, so with Name null
                // and Note null the value before Created is still 41.
                int hashCode = 41;
                // Null strings are skipped, which keeps the hash consistent with IsEqual treating
                // two nulls as equal.
                if (Name != null){ hashCode = hashCode * 59 + Name.GetHashCode(); }
                if (Note != null){ hashCode = hashCode * 59 + Note.GetHashCode(); }
                // Created is a value type, so it always contributes, even at its default value.
                hashCode = hashCode * 59 + Created.GetHashCode();
                if (WeighingConfig != null){ hashCode = hashCode * 59 + WeighingConfig.GetHashCode(); }
                return hashCode;
            }
        }

        /// <summary>
        /// These operators are chosen by static type, so comparing two FileBase-typed references
        /// uses this operator even when the instances are derived.
        /// </summary>
        public static bool operator ==(FileBase left, FileBase right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(FileBase left, FileBase right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Protected so the base can only be built through File or FileBasicInfo.
        /// </summary>
        protected FileBase(){ }
        
    }
}
