/*
 * Represents a stored company: the creation fields plus a required Id and an optional links map,
 * with its own text form, exact-type equality and hash. ToString prints Id and then the inherited
 * listing. Typed equality compares Id and every inherited company and contact field one by one.
 * The hash takes the inherited field hash and folds in Id, so companies that compare equal hash
 * alike.
 */
using Api.Common.Models.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Bird Company
    /// </summary>
    [DataContract]
    public class Company : CompanyCreate, IEquatable<Company>
    {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>The Company Id.</value>
        [Required]
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Collection of related links
        /// </summary>
        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, string> Links { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            // The header is followed by Id, then by the inherited lines, and closed with a brace.
            var sb = new StringBuilder();
            sb.AppendLine("class Company {");
            sb.AppendLine($"\t{nameof(Id)}: {Id}");
            // The inherited helper prints the company fields first and then the contact fields,
            // each on its own tab-indented line.
            sb.Append(ToInternalString());
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // A CompanyCreate with the same values is not equal, because the runtime types must
            // match.
            return obj != null && (obj.GetType() == GetType()) && Equals((Company)obj);
        }

        /// <see cref="IEquatable{Company}.Equals(Company)" />
        public virtual bool Equals(Company other)
        {
            // A null other gives false and the same reference short-circuits to true. Otherwise
            // the comparison ends at the first differing field, beginning with Id and ending with
            // Email.
            bool equals = (other != null) && (ReferenceEquals(this, other) ||
                Id.IsEqual(other.Id) &&
                Name.IsEqual(other.Name) &&
                Vat.IsEqual(other.Vat) &&
                Address.IsEqual(other.Address) &&
                Zip.IsEqual(other.Zip) &&
                City.IsEqual(other.City) &&
                Country.IsEqual(other.Country) &&
                ContactName.IsEqual(other.ContactName) &&
                Phone.IsEqual(other.Phone) &&
                Email.IsEqual(other.Email));

            return equals;
        }

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            // If the inherited fields hash to h, the result is h*59 + Id hash, so two companies
            // whose fields match but whose Ids differ usually hash apart.
            int hash = base.GetHashCode();
            hash = (hash * 59) + Id.GetHashCode();
            return hash;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(Company left, Company right)
        {
            // Two null companies are equal and a single null is not; otherwise the type-checked
            // Equals(object) decides.
            bool equals = Equals(left, right);

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(Company left, Company right)
        {
            bool equals = !Equals(left, right);

            // CodeCoverage
            return equals;
        }
    }
}
