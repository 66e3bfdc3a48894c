using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.ComponentModel;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;

namespace Api.Common.Models
{ 
    /// <summary>
    /// Equality and hashing look only at Day, DateTime, Count, Average, Gain, Uni, Sig, Cv and
    /// Type. Histogram, SourceId, FileName, Category and Sorting never affect either result. If a
    /// field is added to one of the two methods, it must be added to the other as well, or equal
    /// objects could hash differently.
    /// </summary>
    [DataContract]
    public class DailyStats : IEquatable<DailyStats>, IValidatableObject
    {
        /// <summary>
        /// Day from d1
        /// </summary>
        /// <value>Day from d1</value>
        [DataMember(Name="day", EmitDefaultValue=false)]
        public int? Day { get; set; }

        /// <summary>
        /// Gets or Sets DateTime
        /// </summary>
        [DataMember(Name="dateTime", EmitDefaultValue=false)]
        public virtual DateTimeOffset? DateTime { get; set; }

        /// <summary>
        /// Gets or Sets Count
        /// </summary>
        [DataMember(Name="count", EmitDefaultValue=false)]
        public int? Count { get; set; }

        /// <summary>
        /// value in percent
        /// </summary>
        /// <value>value in percent</value>
        [DataMember(Name="average", EmitDefaultValue=false)]
        public int? Average { get; set; }

        /// <summary>
        /// value in percent
        /// </summary>
        /// <value>value in percent</value>
        [DataMember(Name="gain", EmitDefaultValue=false)]
        public int? Gain { get; set; }

        /// <summary>
        /// Uniformity in percent rounded in the range [0; 100]
        /// </summary>
        /// <value>Uniformity in percent rounded in the range [0; 100]</value>
        [DataMember(Name="uni", EmitDefaultValue=false)]
        public double? Uni { get; set; }

        /// <summary>
        /// Standard deviation rounded in the range [0; 99999]
        /// </summary>
        /// <value>Standard deviation rounded in the range [0; 99999]</value>
        [DataMember(Name="sig", EmitDefaultValue=false)]
        public int? Sig { get; set; }

        /// <summary>
        /// Coefficient of variation in percent rounded in the range [0; 100]
        /// </summary>
        /// <value>Coefficient of variation in percent rounded in the range [0; 100]</value>
        [DataMember(Name="cv", EmitDefaultValue=false)]
        public double? Cv { get; set; }

        /// <summary>
        /// Gets or Sets Histogram
        /// </summary>
        [DataMember(Name="histogram", EmitDefaultValue=false)]
        public Histogram Histogram { get; set; }

        /// <summary>
        /// Gets or Sets SourceId
        /// </summary>
        [DataMember(Name="sourceId")]
        public Guid? SourceId { get; set; }

        /// <summary>
        /// Gets or Sets FileName
        /// </summary>
        [DataMember(Name="fileName", EmitDefaultValue=false)]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or Sets Type
        /// </summary>
        [DataMember(Name="type", EmitDefaultValue=false)]
        public Enums.DataType? Type { get; set; }

        /// <summary>
        /// Gets or Sets Category
        /// </summary>
        [DataMember(Name="category", EmitDefaultValue=false)]
        public string Category { get; set; }

        /// <summary>
        /// Gets or Sets Sorting
        /// </summary>
        [DataMember(Name="sorting", EmitDefaultValue=false)]
        public Dictionary<string, int> Sorting { get; set; }



        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class DailyStats {");
            sb.Append(ToInternalString());
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Lists the fields one per line, tab-indented, for ToString to wrap. SourceId, FileName
        /// and Category are not printed. Histogram and Sorting print through their own ToString:
        /// Histogram's is multi-line, while a Dictionary prints only its type name.
        /// </summary>
        protected string ToInternalString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("\t{0}: {1}", "Day", Day));
            sb.AppendLine(string.Format("\t{0}: {1}", "DateTime", DateTime));
            sb.AppendLine(string.Format("\t{0}: {1}", "Count", Count));
            sb.AppendLine(string.Format("\t{0}: {1}", "Average", Average));
            sb.AppendLine(string.Format("\t{0}: {1}", "Gain", Gain));
            sb.AppendLine(string.Format("\t{0}: {1}", "Uni", Uni));
            sb.AppendLine(string.Format("\t{0}: {1}", "Sig", Sig));
            sb.AppendLine(string.Format("\t{0}: {1}", "Cv", Cv));
            sb.AppendLine(string.Format("\t{0}: {1}", "Histogram", Histogram));
            sb.AppendLine(string.Format("\t{0}: {1}", "Type", Type));
            sb.AppendLine(string.Format("\t{0}: {1}", "Sorting", Sorting));
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Newtonsoft.Json honours the DataContract and DataMember attributes, so the JSON keys
            // are the camelCase names given there. Members with EmitDefaultValue=false are left
            // out when null. SourceId has no such setting, so it is always written, as null when
            // unset.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            // Same instance is equal. Otherwise both objects must have exactly the same runtime
            // type, so a subclass instance never equals a base instance.
            if (ReferenceEquals(this, obj)) return true;
            if (obj is null) return false;
            return obj.GetType() == GetType() && Equals((DailyStats)obj);
        }

        /// <summary>
        /// Returns true if DailyStats instances are equal
        /// </summary>
        /// <param name="other">Instance of DailyStats to be compared</param>
        /// <returns>Boolean</returns>
        public virtual bool Equals(DailyStats other)
        {
            // && binds tighter than ||, so a reference match returns true at once, and only
            // otherwise must every listed field match. No == operator is defined here, so this ==
            // other compares references. For each field, the == test covers both-null and equal
            // values before IsEqual is tried.
            if (other is null) return false;
            return 
                (
                this == other || (Day == other.Day || Day.IsEqual(other.Day))
                && (DateTime == other.DateTime || DateTime.IsEqual(other.DateTime))
                && (Count == other.Count || Count.IsEqual(other.Count))
                && (Average == other.Average || Average.IsEqual(other.Average))
                && (Gain == other.Gain || Gain.IsEqual(other.Gain))
                && (Uni == other.Uni || Uni.IsEqual(other.Uni))
                && (Sig == other.Sig || Sig.IsEqual(other.Sig))
                && (Cv == other.Cv || Cv.IsEqual(other.Cv))
                && (Type == other.Type || Type.IsEqual(other.Type))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The hash folds in only the fields that Equals compares. A null field is skipped
            // rather than mixed in as zero. Example: with only Day = 3 set, the result is 41 * 59
            // + 3 = 2422.
            unchecked // Overflow is fine, just wrap
            {
                var hashCode = 41;
                if (Day != null)
                {
                    hashCode = (hashCode * 59) + Day.GetHashCode();
                }
                if (DateTime != null)
                {
                    hashCode = (hashCode * 59) + DateTime.GetHashCode();
                }
                if (Count != null)
                {
                    hashCode = (hashCode * 59) + Count.GetHashCode();
                }
                if (Average != null)
                {
                    hashCode = (hashCode * 59) + Average.GetHashCode();
                }
                if (Gain != null)
                {
                    hashCode = (hashCode * 59) + Gain.GetHashCode();
                }
                if (Uni != null)
                {
                    hashCode = (hashCode * 59) + Uni.GetHashCode();
                }
                if (Sig != null)
                {
                    hashCode = (hashCode * 59) + Sig.GetHashCode();
                }
                if (Cv != null)
                {
                    hashCode = (hashCode * 59) + Cv.GetHashCode();
                }
                if (Type != null)
                {
                    hashCode = (hashCode * 59) + Type.GetHashCode();
                }
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        public IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> Validate(ValidationContext validationContext)
        {
            // Day (int?) maximum
            if(this.Day > (int?)999)
            {
                yield return new ValidationResult("Invalid value for Day, must be a value less than or equal to 999.", new [] { "Day" });
            }

            // Day (int?) minimum
            if(this.Day < (int?)0)
            {
                yield return new ValidationResult("Invalid value for Day, must be a value greater than or equal to 0.", new [] { "Day" });
            }

            // Count (int?) maximum
            if(this.Count > (int?)9999)
            {
                yield return new ValidationResult("Invalid value for Count, must be a value less than or equal to 9999.", new [] { "Count" });
            }

            // Count (int?) minimum
            if(this.Count < (int?)0)
            {
                yield return new ValidationResult("Invalid value for Count, must be a value greater than or equal to 0.", new [] { "Count" });
            }

            // Average (int?) maximum
            if(this.Average > (int?)99999)
            {
                yield return new ValidationResult("Invalid value for Average, must be a value less than or equal to 99999.", new [] { "Average" });
            }

            // Average (int?) minimum
            if(this.Average < (int?)0)
            {
                yield return new ValidationResult("Invalid value for Average, must be a value greater than or equal to 0.", new [] { "Average" });
            }

            // Gain (int?) maximum
            if(this.Gain > (int?)99999)
            {
                yield return new ValidationResult("Invalid value for Gain, must be a value less than or equal to 99999.", new [] { "Gain" });
            }

            // Gain (int?) minimum
            if(this.Gain < (int?)-99999)
            {
                yield return new ValidationResult("Invalid value for Gain, must be a value greater than or equal to -99999.", new [] { "Gain" });
            }

            // Uni (double?) maximum
            if(this.Uni > (double?)100)
            {
                yield return new ValidationResult("Invalid value for Uni, must be a value less than or equal to 100.", new [] { "Uni" });
            }

            // Uni (double?) minimum
            if(this.Uni < (double?)0)
            {
                yield return new ValidationResult("Invalid value for Uni, must be a value greater than or equal to 0.", new [] { "Uni" });
            }

            // Sig (int?) maximum
            if(this.Sig > (int?)99999)
            {
                yield return new ValidationResult("Invalid value for Sig, must be a value less than or equal to 99999.", new [] { "Sig" });
            }

            // Sig (int?) minimum
            if(this.Sig < (int?)0)
            {
                yield return new ValidationResult("Invalid value for Sig, must be a value greater than or equal to 0.", new [] { "Sig" });
            }

            // Cv (double?) maximum
            if(this.Cv > (double?)100)
            {
                yield return new ValidationResult("Invalid value for Cv, must be a value less than or equal to 100.", new [] { "Cv" });
            }

            // Cv (double?) minimum
            if(this.Cv < (double?)0)
            {
                yield return new ValidationResult("Invalid value for Cv, must be a value greater than or equal to 0.", new [] { "Cv" });
            }
        }
    }
}
