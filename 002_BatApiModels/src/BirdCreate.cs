using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models.Extensions;
using Bat.Api.Models.Enums;
using Newtonsoft.Json;

namespace Bat.Api.Models
{
    /// <summary>
    /// Model to create a bird
    /// </summary>
    [DataContract]
    public class BirdCreate : IEquatable<BirdCreate>
    {
        /// <summary>
        /// Bird company (mandatory)
        /// </summary>
        [Required]
        [DataMember(Name = "company")]
        public string Company { get; set; }

        /// <summary>
        /// Bird product (mandatory)
        /// </summary>
        [Required]
        [DataMember(Name = "product")]
        public string Product { get; set; }

        /// <summary>
        /// Bird name (mandatory)
        /// </summary>
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Sex of the animal the date of birth has been asigned to
        /// </summary>
        [DataMember(Name = "sex", EmitDefaultValue = false)]
        public Sex? Sex { get; set; }

        /// <summary>
        /// Days of the visit.  Between 0 and 365 (inclusive). Mandatory for type = 0, otherwise must be null.
        /// </summary>
        /// <value>Days of the visit.  Between 0 and 365 (inclusive). Mandatory for type = 0, otherwise must be null.</value>
        [DataMember(Name = "duration", EmitDefaultValue = false)]
        public int? Duration { get; set; }

        /// <summary>
        /// Define whether to use the birth date or the mating date as reference to the weight curve
        /// </summary>
        [DataMember(Name = "dateType", EmitDefaultValue = false)]
        public DateType? DateType { get; set; }

        /// <summary>
        /// Gets the scope of this bird: Internal or public
        /// <remarks>Mandatory, only public can be published and released</remarks>
        /// </summary>
        [DataMember(Name = "scope", EmitDefaultValue = false)]
        public Scope? Scope { get; set; }

        /// <summary>
        /// Gets or sets the collection of curve points.
        /// </summary>
        [DataMember(Name = "curvePoints", EmitDefaultValue = false)]
        public System.Collections.Generic.IEnumerable<global::Api.Common.Models.CurvePoint> CurvePoints { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class BirdCreate {");
            sb.Append(ToInternalString());
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Bird to string
        /// </summary>
        /// <returns></returns>
        protected string ToInternalString()
        {
            // Only the fields are listed here, without a header or braces, so Bird and BirdCreate
            // can wrap them with their own header.
            var sb = new StringBuilder();
            sb.AppendLine("\tCompany: " + Company);
            sb.AppendLine("\tProduct: " + Product);
            sb.AppendLine("\tName: " + Name);
            sb.AppendLine($"\t{nameof(Sex)}: {Sex}");
            sb.AppendLine($"\t{nameof(Duration)}: {Duration}");
            sb.AppendLine($"\t{nameof(DateType)}: {DateType}");
            sb.AppendLine($"\t{nameof(Scope)}: {Scope}");
            // CurvePoints prints as the collection's type name, not as its contents.
            sb.AppendLine($"\t{nameof(CurvePoints)}: {CurvePoints}");
            return sb.ToString();
        }

        /// <see cref="Object.ToString()"/>
        public string ToJson() => JsonConvert.SerializeObject(this, Formatting.Indented);

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // An exact runtime type match is required, so a Bird never equals a BirdCreate even
            // when every shared field matches.
            return obj != null && (obj.GetType() == GetType()) && Equals((BirdCreate)obj);
        }

        /// <see cref="IEquatable{BirdCreate}.Equals(BirdCreate)" />
        public virtual bool Equals(BirdCreate other)
        {
            // The comparison short-circuits on the first field that differs. Null fields go
            // through IsEqual, so a null on both sides counts as a match.
            bool equals = (other != null) && (ReferenceEquals(this, other) ||
                Company.IsEqual(other.Company) &&
                Product.IsEqual(other.Product) &&
                Name.IsEqual(other.Name) &&
                Sex.IsEqual(other.Sex) &&
                Duration.IsEqual(other.Duration) &&
                DateType.IsEqual(other.DateType) &&
                Scope.IsEqual(other.Scope) &&
                CurvePoints.IsEqual(other.CurvePoints));

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            const int multiplyComponents = 41;
            const int prime = 59;

            // The seed is 41, and each non-null field then does hash = hash*59 + fieldHash, in
            // declaration order.
            int hash = multiplyComponents;
            if (Company != null)
            {
                hash = (hash * prime) + Company.GetHashCode();
            }

            if (Product != null)
            {
                hash = (hash * prime) + Product.GetHashCode();
            }

            if (Name != null)
            {
                hash = (hash * prime) + Name.GetHashCode();
            }

            // Sex is a nullable enum. A null value is skipped, while a set value adds that enum's
            // hash.
            if (Sex != null)
            {
                hash = (hash * prime) + Sex.GetHashCode();
            }

            if (Duration != null)
            {
                hash = (hash * prime) + Duration.GetHashCode();
            }

            if (DateType != null)
            {
                hash = (hash * prime) + DateType.GetHashCode();
            }

            if (Scope != null)
            {
                hash = (hash * prime) + Scope.GetHashCode();
            }

            // This uses the collection's reference hash, so two lists with equal contents can
            // still hash differently.
            if (CurvePoints != null)
            {
                hash = (hash * prime) + CurvePoints.GetHashCode();
            }

            // A BirdCreate with every field null hashes to 41.
            return hash;
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(BirdCreate left, BirdCreate right)
        {
            // The static object.Equals runs the virtual Equals, so a Bird passed in through this
            // operator still gets the type check.
            bool equals = Equals(left, right);

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(BirdCreate left, BirdCreate right)
        {
            bool equals = !Equals(left, right);

            // CodeCoverage
            return equals;
        }
    }
}
