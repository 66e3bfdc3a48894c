using System;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;

namespace Bat.Api.Models
{
    /// <inheritdoc cref="FileBase" />
    /// <summary>
    /// File for weighing
    /// </summary>
    [DataContract]
    public class File : FileBase, IEquatable<File>
    {
        /// <summary>
        /// Gets or sets the weighing started time
        /// </summary>
        /// <value>The weighing session started time</value>
        [DataMember(Name = "weighingStarted", EmitDefaultValue = false)]
        public DateTime WeighingStarted { get; set; }

        /// <summary>
        /// Average fleshing score
        /// </summary>
        /// <value>Calculate average score</value>
        [DataMember(Name = "averageFleshingScore", EmitDefaultValue = false)]
        public double? AverageFleshingScore { get; set; }

        /// <summary>
        /// Average speed of animals weighing
        /// </summary>
        /// <value>Fast/slow speed</value>
        [DataMember(Name = "weighingSpeed", EmitDefaultValue = false)]
        public double? WeighingSpeed { get; set; }

        /// <summary>
        /// Gets or sets the DailyStatistics
        /// </summary>
        /// <value>DailyStatistics</value>
        [DataMember(Name = "dailyStatistics", EmitDefaultValue = false)]
        public System.Collections.Generic.ICollection<DailyFullStatistic> DailyStatistics { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // The base fields are printed between the class header and this type's own fields, and
            // a null property prints as an empty value after its label.
            var sb = new StringBuilder();
            sb.AppendLine("class File {");
            sb.Append(ToInternalString());
            sb.AppendLine($"{nameof(WeighingStarted)}: {WeighingStarted}");
            sb.AppendLine($"{nameof(AverageFleshingScore)}: {AverageFleshingScore}");
            sb.AppendLine($"{nameof(WeighingSpeed)}: {WeighingSpeed}");
            sb.AppendLine($"{nameof(DailyStatistics)}: {DailyStatistics}");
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
            // The exact runtime type must match, so a File never equals an instance of a subclass
            // or sibling type with the same field values, and null or a different type gives false
            // without casting.
            return obj != null && obj.GetType() == GetType() && Equals((File)obj);
        }

        /// <summary>
        /// Returns true if File instances are equal
        /// </summary>
        /// <param name="other">Instance of File to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(File other)
        {
            // A null argument is unequal here; two null references are handled earlier by the
            // operators through the static object.Equals.
            if (other == null)
                return false;

            // The base fields are compared again here rather than through the base Equals, so a
            // field added to FileBase must also be added to this list to take part in File
            // equality.
            return ReferenceEquals(this, other) || 
                   (Name.IsEqual(other.Name) &&
                    Note.IsEqual(other.Note) &&
                    Created.IsEqual(other.Created) &&
                    WeighingConfig.IsEqual(other.WeighingConfig) &&
                    WeighingStarted.IsEqual(other.WeighingStarted) &&
                    AverageFleshingScore.IsEqual(other.AverageFleshingScore) &&
                    WeighingSpeed.IsEqual(other.WeighingSpeed) &&
                    DailyStatistics.IsEqual(other.DailyStatistics));
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Unchecked arithmetic lets the multiply-and-add wrap silently instead of throwing
            // when the running hash exceeds int range.
            unchecked // Overflow is fine, just wrap
            {
                // Starting from the base hash folds in Name, Note, Created and WeighingConfig,
                // matching the fields compared in Equals.
                int hashCode = base.GetHashCode();
                hashCode = hashCode * 59 + WeighingStarted.GetHashCode();
                // Null members are skipped rather than mixed in as zero, so a null value and a
                // missing step give the same result.
                if (AverageFleshingScore != null){ hashCode = hashCode * 59 + AverageFleshingScore.GetHashCode(); }
                if (WeighingSpeed != null){ hashCode = hashCode * 59 + WeighingSpeed.GetHashCode(); }
                if (DailyStatistics != null){ hashCode = hashCode * 59 + DailyStatistics.GetHashCode(); }

                return hashCode;
            }
        }

        public static bool operator ==(File left, File right)
        {
            // Static object.Equals returns true for two nulls, false for one null, and otherwise
            // calls the virtual Equals(object), so the operator follows the same type and field
            // rules.
            return Equals(left, right);
        }

        public static bool operator !=(File left, File right)
        {
            return !Equals(left, right);
        }

        public File(){ }
    }
}
