/*
 * A data-contract model that extends DailyStatistic with a collection of samples and gives
 * instances value-based text output, equality and hashing. ToString writes the base class's
 * internal string first, then Category, the ids and each sample. Equals(object) accepts only the
 * exact same runtime type and then calls the typed Equals, which compares the inherited members,
 * Category, the ids and Samples through IsEqual. GetHashCode folds in the same members, and the
 * operators route through object.Equals so they reach these overrides.
 */
using Api.Common.Models;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Only members marked DataMember are serialized, and because Samples sets EmitDefaultValue to
    /// false, a null Samples is left out of the output.
    /// </summary>
    [DataContract]
    public class DailyFullStatistic : DailyStatistic, IEquatable<DailyFullStatistic>
    {
        /// <summary>
        /// Gets or Sets Samples
        /// </summary>
        [DataMember(Name = "samples", EmitDefaultValue = false)]
        public ICollection<Sample> Samples { get; set; }

        /// <summary>
        ///   Returns the string presentation of the object.
        /// </summary>
        /// <returns>String presentation of the object.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class DailyFullStatistic {");
            // The base supplies the inherited fields' text, so those fields always appear before
            // Category and the ids.
            sb.Append(base.ToInternalString());
            sb.AppendLine("Category: " + Category);
            sb.AppendLine($"{nameof(DeviceId)}: {DeviceId}");
            sb.AppendLine($"{nameof(FlockId)}: {FlockId}");
            sb.AppendLine($"{nameof(LocationId)}: {LocationId}");

            // A null Samples skips the whole block, but an empty collection still prints its
            // opening and closing brackets.
            if (Samples != null)
            {
                sb.AppendLine("collection of Samples [");
                foreach (var item in Samples)
                {
                    // A null item appends nothing, so it leaves no trace in the output.
                    sb.Append(item?.ToString());
                }
                sb.AppendLine("]");
            }

            sb.AppendLine("}");

            return sb.ToString();
        }

        /// <summary>
        ///   Returns true if objects are equal.
        /// </summary>
        /// <param name="input">Object to be compared.</param>
        /// <returns>Boolean.</returns>
        public override bool Equals(object input)
        {
            // Comparing exact runtime types rather than using a type test means a subclass
            // instance never equals a DailyFullStatistic, which keeps equality symmetric.
            return input != null && input.GetType() == GetType()
                   && Equals((DailyFullStatistic)input);
        }

        /// <summary>
        ///   Returns true if Member instances are equal.
        /// </summary>
        /// <param name="other">Instance of Member to be compared.</param>
        /// <returns>Boolean.</returns>
        public virtual bool Equals(DailyFullStatistic other)
        {
            // Because && binds tighter than ||, the member chain is a single alternative to
            // ReferenceEquals, and the same instance returns true without comparing members.
            return other != null &&
                   (ReferenceEquals(this, other) ||
                       Day.IsEqual(other.Day) &&
                       DateTime.IsEqual(other.DateTime) &&
                       Count.IsEqual(other.Count) &&
                       Average.IsEqual(other.Average) &&
                       Gain.IsEqual(other.Gain) &&
                       Uni.IsEqual(other.Uni) &&
                       Sig.IsEqual(other.Sig) &&
                       Cv.IsEqual(other.Cv) &&
                       Category.IsEqual(other.Category) &&
                       Type.IsEqual(other.Type) &&
                       DeviceId.IsEqual(other.DeviceId) &&
                       LocationId.IsEqual(other.LocationId) &&
                       FlockId.IsEqual(other.FlockId) &&
                       Samples.IsEqual(other.Samples));
        }

        /// <summary>
        ///   Gets the hash code.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            unchecked 
            {
                // Each step multiplies by 59 and adds a member hash, wrapping on overflow; for
                // example, the first step gives 41 * 59 = 2419 plus Day's hash.
                int hashCode = 41;
                hashCode = (hashCode * 59) + Day.GetHashCode();
                hashCode = (hashCode * 59) + DateTime.GetHashCode();
                hashCode = (hashCode * 59) + Count.GetHashCode();
                hashCode = (hashCode * 59) + Average.GetHashCode();
                hashCode = (hashCode * 59) + Gain.GetHashCode();
                hashCode = (hashCode * 59) + Uni.GetHashCode();
                hashCode = (hashCode * 59) + Sig.GetHashCode();
                hashCode = (hashCode * 59) + Cv.GetHashCode();
                // Null or valueless members are skipped rather than adding zero, so they leave the
                // running hash unchanged at that step.
                if (Category != null)
                    hashCode = (hashCode * 59) + Category.GetHashCode();
                hashCode = (hashCode * 59) + Type.GetHashCode();

                if (DeviceId.HasValue)
                    hashCode = (hashCode * 59) + DeviceId.GetHashCode();
                if (FlockId.HasValue)
                    hashCode = (hashCode * 59) + FlockId.GetHashCode();
                if (LocationId.HasValue)
                    hashCode = (hashCode * 59) + LocationId.GetHashCode();
                if (Samples != null)
                    hashCode = (hashCode * 59) + Samples.GetHashCode();


                return hashCode;
            }
        }

        #region Operators

#pragma warning disable 1591

        public static bool operator ==(DailyFullStatistic left, DailyFullStatistic right)
        {
            // The static object.Equals returns true when both sides are null or the same reference
            // and false when only one side is null; otherwise it calls left's overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(DailyFullStatistic left, DailyFullStatistic right)
        {
            return !Equals(left, right);
        }

#pragma warning restore 1591

        #endregion
    }
}
