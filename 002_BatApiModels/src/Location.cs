using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models.Extensions;

namespace Bat.Api.Models
{
    /// <inheritdoc cref="LocationCreate" />
    /// Location base model
    [DataContract]
    public class Location : LocationCreate, IEquatable<Location>
    {
        /// <summary>
        /// Location unique identifier
        /// </summary>
        /// <value>Unique identifier in ULID format</value>
        [Required]
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the ScalesCount
        /// </summary>
        /// <value>ScalesCount</value>
        [DataMember(Name = "scalesCount", EmitDefaultValue = false)]
        public int? ScalesCount { get; set; }

        /// <summary>
        /// Gets or sets the Deleted
        /// </summary>
        /// <value>Deleted</value>
        [DataMember(Name = "deleted", EmitDefaultValue = false)]
        public DateTime? Deleted { get; set; }
        
        /// <summary>
        /// Gets or sets the LastStatistics
        /// </summary>
        /// <value>LastStatistics</value>
        [DataMember(Name = "lastStatistics")]
        public List<DailyStatistic> LastStatistics { get; set; }
        
        /// <summary>
        /// Gets or sets the ActiveFlock
        /// </summary>
        /// <value>ActiveFlock</value>
        [DataMember(Name = "activeFlock", EmitDefaultValue = false)]
        public Flock ActiveFlock { get; set; }
        
        /// <summary>
        /// Gets or sets the Links
        /// </summary>
        /// <value>Links</value>
        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, string> Links { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Id and Deleted are printed before the inherited Name and FarmId lines, and a null
            // Deleted prints as an empty value.
            var sb = new StringBuilder();
            sb.AppendLine("class Location: {");
            sb.AppendLine($"\t{nameof(Id)}: {Id}");
            sb.AppendLine($"\t{nameof(Deleted)}: {Deleted}");
            sb.Append(ToInternalString());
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
            // Exact type match keeps a Location unequal to a plain LocationCreate with the same
            // Name and FarmId.
            return obj != null && obj.GetType() == GetType() && Equals((Location)obj);
        }

        /// <summary>
        /// Returns true if Location instances are equal
        /// </summary>
        /// <param name="other">Instance of Location to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(Location other)
        {
            if (other == null)
                return false;

            // Equality covers only Id, Name, Deleted and FarmId; ScalesCount, LastStatistics,
            // ActiveFlock, Links and Farm may differ between equal instances.
            return ReferenceEquals(this, other) || 
                   (Id.IsEqual(other.Id) && 
                    Name.IsEqual(other.Name) &&
                    Deleted.IsEqual(other.Deleted) &&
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
                // Combines the base hash of Name and FarmId with Id, all of which are compared in
                // Equals, so equal locations hash alike.
                return base.GetHashCode() * 59 + Id.GetHashCode();
            }
        }

        public static bool operator ==(Location left, Location right)
        {
            // Static object.Equals handles null operands before calling the virtual
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(Location left, Location right)
        {
            return !Equals(left, right);
        }
    }
}
