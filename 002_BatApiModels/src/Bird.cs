/*
 * Adds a required Id and an optional links map to the bird creation fields, and gives the result
 * its own text form, type-strict equality and hash. The text puts Id first and reuses the
 * inherited field listing. The hash extends the inherited field hash with Id, and typed equality
 * compares Id and each inherited field directly instead of calling the base comparison. Links is
 * not part of the text, equality or hash.
 */
using Api.Common.Models.Extensions;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Bird
    /// </summary>
    [DataContract]
    public class Bird : BirdCreate, IEquatable<Bird>
    {
        /// <summary>
        /// Bird primary key
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Collection of related links
        /// </summary>
        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public System.Collections.Generic.Dictionary<string, string> Links { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class Bird: {");
            sb.AppendLine($"\t{nameof(Id)}: {Id}");
            // The inherited helper supplies tab-indented lines for the creation fields, so the
            // output keeps one field per line inside the braces.
            sb.Append(ToInternalString());
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // An exact type match keeps a Bird from equalling a BirdCreate that has identical
            // field values.
            return obj != null && (obj.GetType() == GetType()) && Equals((Bird)obj);
        }

        /// <see cref="IEquatable{Bird}.Equals(Bird)" />
        public virtual bool Equals(Bird other)
        {
            // A null other gives false and the same reference gives true. Otherwise the && chain
            // stops at the first field that differs, starting with Id.
            return !(other is null) && (ReferenceEquals(this, other) ||
                Id.IsEqual(other.Id) &&
                Company.IsEqual(other.Company) &&
                Product.IsEqual(other.Product) &&
                Name.IsEqual(other.Name) &&
                Sex.IsEqual(other.Sex) &&
                Duration.IsEqual(other.Duration) &&
                DateType.IsEqual(other.DateType) &&
                Scope.IsEqual(other.Scope) &&
                CurvePoints.IsEqual(other.CurvePoints));
        }

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            // The hash begins with the hash of the inherited creation fields, then folds in Id as
            // hash*59 + Id hash.
            int hash = base.GetHashCode();
            hash = (hash * 59) + Id.GetHashCode();
            return hash;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(Bird left, Bird right)
        {
            // Two null birds are equal and a single null is not; non-null pairs reach the
            // type-checked Equals(object) override.
            bool equals = Equals(left, right);

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(Bird left, Bird right)
        {
            bool equals = !Equals(left, right);

            // CodeCoverage
            return equals;
        }
    }
}
