using System;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;

namespace Bat.Api.Models
{
    /// <inheritdoc cref="FileBase" />
    /// <summary>
    /// Basic info about file for weighing
    /// </summary>
    [DataContract]
    public class FileBasicInfo : FileBase, IEquatable<FileBasicInfo>
    {
        /// <summary>
        /// Count of samples of file
        /// </summary>
        /// <value>Count of samples of file</value>
        [DataMember(Name = "samplesCount", EmitDefaultValue = false)]
        public int SamplesCount { get; set; }
        
        /// <summary>
        /// Last sample of weighing
        /// </summary>
        /// <value>Last sample</value>
        [DataMember(Name = "lastSample", EmitDefaultValue = false)]
        public Sample LastSample { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class FileBasicInfo {");
            sb.Append(ToInternalString());
            sb.AppendLine($"{nameof(SamplesCount)}: {SamplesCount}");
            sb.AppendLine($"{nameof(LastSample)}: {LastSample}");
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
            // Exact type match means a FileBasicInfo never equals a File, even when all shared
            // base fields agree.
            return obj != null && obj.GetType() == GetType() && Equals((FileBasicInfo)obj);
        }

        /// <summary>
        /// Returns true if FileBasicInfo instances are equal
        /// </summary>
        /// <param name="other">Instance of FileBasicInfo to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(FileBasicInfo other)
        {
            if (other == null)
                return false;

            // The base fields are listed again here rather than delegated, so new FileBase fields
            // must also be added to this comparison.
            return ReferenceEquals(this, other) || 
                   (Name.IsEqual(other.Name) &&
                    Note.IsEqual(other.Note) &&
                    Created.IsEqual(other.Created) &&
                    WeighingConfig.IsEqual(other.WeighingConfig) &&
                    SamplesCount.IsEqual(other.SamplesCount) &&
                    LastSample.IsEqual(other.LastSample));
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // The base hash covers the shared fields, keeping the hash in step with the fields
                // compared in Equals.
                int hashCode = base.GetHashCode();
                // SamplesCount always contributes, including zero, which is also left out of the
                // JSON output because EmitDefaultValue is false.
                hashCode = hashCode * 59 + SamplesCount.GetHashCode();
                // A null LastSample adds nothing, so null and absent produce the same hash.
                if (LastSample != null){ hashCode = hashCode * 59 + LastSample.GetHashCode(); }
                return hashCode;
            }
        }

        public static bool operator ==(FileBasicInfo left, FileBasicInfo right)
        {
            // Two null references compare equal, and otherwise the virtual Equals(object) applies
            // the exact-type check.
            return Equals(left, right);
        }

        public static bool operator !=(FileBasicInfo left, FileBasicInfo right)
        {
            return !Equals(left, right);
        }
    }
}
