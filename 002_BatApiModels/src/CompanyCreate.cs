/*
 * Holds the company fields of a create request on top of the contact fields, and gives them text,
 * equality and hash behaviour. ToInternalString lists the company fields and then the contact
 * fields, and derived types reuse it, so only ToString adds the class header and braces. Equality
 * and hashing cover all nine fields themselves instead of calling the Contact versions. Comparison
 * as objects also requires the runtime types to match.
 */
using Api.Common.Models.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Model/DTO for a creating bird company in request.
    /// </summary>
    [DataContract]
    public class CompanyCreate : Contact, IEquatable<CompanyCreate>
    {
        /// <summary>
        /// Gets the Name.
        /// </summary>
        [Required]
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the VAT number.
        /// </summary>
        [DataMember(Name = "vat")]
        public string Vat { get; set; }

        /// <summary>
        /// Gets the contact address.
        /// </summary>
        [DataMember(Name = "address")]
        public string Address { get; set; }

        /// <summary>
        /// Gets the postal code.
        /// </summary>
        [DataMember(Name = "zip")]
        public string Zip { get; set; }

        /// <summary>
        /// Gets the city.
        /// </summary>
        [DataMember(Name = "city")]
        public string City { get; set; }

        /// <summary>
        /// Gets the country.
        /// </summary>
        [DataMember(Name = "country")]
        public string Country { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class CompanyCreate {");
            // The shared listing is appended between the header and the closing brace, which lets
            // Company reuse it with its own header and Id line.
            sb.Append(ToInternalString());
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// Company to string
        /// </summary>
        /// <returns></returns>
        protected string ToInternalString()
        {
            // Each field goes on its own tab-indented line, and string concatenation prints a null
            // field as empty instead of throwing.
            var sb = new StringBuilder();
            sb.AppendLine("\tName: " + Name);
            sb.AppendLine("\tVat: " + Vat);
            sb.AppendLine("\tAddress: " + Address);
            sb.AppendLine("\tZip: " + Zip);
            sb.AppendLine("\tCity: " + City);
            sb.AppendLine("\tCountry: " + Country);
            // Contact fields come after the company fields, so the listing reads company first and
            // then who to reach.
            sb.AppendLine("\tContactName: " + ContactName);
            sb.AppendLine("\tPhone: " + Phone);
            sb.AppendLine("\tEmail: " + Email);
            return sb.ToString();
        }

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // Requiring the same runtime type keeps a Company from equalling a CompanyCreate or a
            // plain Contact with matching values.
            return obj != null && (obj.GetType() == GetType()) && Equals((CompanyCreate)obj);
        }

        /// <see cref="IEquatable{CompanyCreate}.Equals(CompanyCreate)" />
        public virtual bool Equals(CompanyCreate other)
        {
            // A null other gives false and the same reference gives true. Otherwise every company
            // field and all three contact fields must match, and the && chain stops at the first
            // that does not.
            bool equals = (other != null) && (ReferenceEquals(this, other) ||
                Name.IsEqual(other.Name) &&
                Vat.IsEqual(other.Vat) &&
                Address.IsEqual(other.Address) &&
                Zip.IsEqual(other.Zip) &&
                City.IsEqual(other.City) &&
                Country.IsEqual(other.Country) &&
                ContactName.IsEqual(other.ContactName) &&
                Phone.IsEqual(other.Phone) &&
                Email.IsEqual(other.Email));

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            const int multiplyComponents = 41;
            const int prime = 59;

            // The hash starts from a seed of 41, and each non-null field folds in as hash*59 +
            // fieldHash in declaration order, so moving these blocks changes the resulting value.
            int hash = multiplyComponents;
            // Null fields are skipped entirely, so with all nine fields null the hash stays 41.
            if (Name != null)
            {
                hash = (hash * prime) + Name.GetHashCode();
            }

            if (Vat != null)
            {
                // With only Name and Vat set, the hash is (41*59 + Name hash)*59 + Vat hash.
                hash = (hash * prime) + Vat.GetHashCode();
            }

            if (Address != null)
            {
                hash = (hash * prime) + Address.GetHashCode();
            }

            if (Zip != null)
            {
                hash = (hash * prime) + Zip.GetHashCode();
            }

            if (City != null)
            {
                hash = (hash * prime) + City.GetHashCode();
            }

            if (Country != null)
            {
                hash = (hash * prime) + Country.GetHashCode();
            }

            // The contact fields are hashed here directly, because this method starts from the
            // seed rather than from the Contact hash.
            if (ContactName != null)
            {
                hash = (hash * prime) + ContactName.GetHashCode();
            }

            if (Phone != null)
            {
                hash = (hash * prime) + Phone.GetHashCode();
            }

            if (Email != null)
            {
                hash = (hash * prime) + Email.GetHashCode();
            }

            // The same nine fields feed both equality and the hash, so instances that compare
            // equal also hash alike.
            return hash;
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(CompanyCreate left, CompanyCreate right)
        {
            // Two nulls are equal and a single null is not; non-null pairs go to the type-checked
            // Equals(object) override.
            bool equals = Equals(left, right);

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(CompanyCreate left, CompanyCreate right)
        {
            // The result negates the same static comparison, so it is always the opposite of ==.
            bool equals = !Equals(left, right);

            // CodeCoverage
            return equals;
        }
    }
}
