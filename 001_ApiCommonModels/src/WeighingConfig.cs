using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Api.Common.Models.Enums;
using Api.Common.Models.Extensions;

namespace Api.Common.Models
{
    /// <summary>
    /// The weighing config object contains the data used by the fattening device and the grader
    /// </summary>
    [DataContract]
    public class WeighingConfig: IEquatable<WeighingConfig>
    {

        /// <summary>
        /// Gets or Sets SortingMode
        /// </summary>
        [DataMember(Name="sortingMode")]
        public SortingMode SortingMode { get; set; }

        /// <summary>
        /// Gets or Sets SavingMode
        /// </summary>
        [DataMember(Name="savingMode")]
        public SavingMode SavingMode { get; set; }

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
        /// Gets or Sets FleshingScores
        /// </summary>
        [DataMember(Name="fleshingScores")]
        public ICollection<string> FleshingScores { get; set; }

        /// <summary>
        /// Gets or Sets Categories
        /// </summary>
        [DataMember(Name="categories")]
        public ICollection<Category> Categories { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Collections are formatted by their own ToString, which for List<T> is the type name
            // rather than the elements. A null collection prints as nothing. Enums print their
            // member name, and doubles use the current culture.
            var sb = new StringBuilder();
            sb.AppendLine("class WeighingConfig {");
            sb.AppendLine($"SortingMode: {SortingMode}");
            sb.AppendLine($"SavingMode: {SavingMode}");
            sb.AppendLine($"LowLimit: {LowLimit}");
            sb.AppendLine($"HighLimit: {HighLimit}");
            sb.AppendLine($"FleshingScores: {FleshingScores}");
            sb.AppendLine($"Categories: {Categories}");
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
            // Only the exact runtime type can match, so a derived config is never equal through
            // this overload.
            if (obj is null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            // The cast cannot fail because the runtime types were just found to be the same.
            return Equals((WeighingConfig)obj);
        }

        /// <summary>
        /// Returns true if WeighingConfig instances are equal
        /// </summary>
        /// <param name="other">Instance of WeighingConfig to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(WeighingConfig other)
        {
            // This is reference identity, or all six members matching, because && binds before ||.
            // Whether two collections count as equal is decided entirely by IsEqual.
            if (other is null)
                return false;
            
            return 
                object.ReferenceEquals(this, other) ||
                (
                    SortingMode.IsEqual(other.SortingMode)
                ) && 
                (
                    SavingMode.IsEqual(other.SavingMode)
                ) && 
                (
                    LowLimit.IsEqual(other.LowLimit)
                ) && 
                (
                    HighLimit.IsEqual(other.HighLimit)
                ) && 
                (
                    FleshingScores.IsEqual(other.FleshingScores)
                ) && 
                (
                    Categories.IsEqual(other.Categories)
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
                // If every value hashes to zero, the running result after four steps is
                // 496,811,801. One more multiply by 59 gives 29,311,896,259, which is past
                // int.MaxValue, so wrapping is routine here.
                var hashCode = 41;
                hashCode = hashCode * 59 + SortingMode.GetHashCode();
                hashCode = hashCode * 59 + SavingMode.GetHashCode();
                hashCode = hashCode * 59 + LowLimit.GetHashCode();
                hashCode = hashCode * 59 + HighLimit.GetHashCode();
                // Null collections add nothing and are not dereferenced. Replacing either
                // collection with another instance changes the hash, so do not replace one while
                // the config is stored in a hash-based collection.
                if (FleshingScores != null)
                    hashCode = hashCode * 59 + FleshingScores.GetHashCode();
                if (Categories != null)
                    hashCode = hashCode * 59 + Categories.GetHashCode();
                return hashCode;
            }
        }

        #region Operators

        /// <summary>
        /// Equals
        /// </summary>
        public static bool operator ==(WeighingConfig left, WeighingConfig right)
        {
            // Goes through the static object.Equals, so null operands do not throw and two nulls
            // compare equal.
            return Equals(left, right);
        }

        /// <summary>
        /// Not Equals
        /// </summary>
        public static bool operator !=(WeighingConfig left, WeighingConfig right)
        {
            return !Equals(left, right);
        }

        #endregion Operators
    }
}
