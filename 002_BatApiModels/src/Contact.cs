/*
 * Holds an optional contact name, phone and email, each omitted from the serialised output when
 * null. It provides text, indented JSON, equality and hashing over those three fields. ToJson
 * serialises the runtime instance, so a derived object's own fields also appear when it is called
 * on one. Equality needs matching runtime types when compared as objects, and the hash covers the
 * same fields as equality.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Api.Common.Models.Extensions;
using Newtonsoft.Json;

namespace Bat.Api.Models
{
    /// <summary>
    /// Model/DTO for a contact information in request or response.
    /// </summary>
    [DataContract]
    public class Contact : IEquatable<Contact>
    {
        /// <summary>
        /// Gets the name of the contact.
        /// </summary>
        [DataMember(Name = "contactName", EmitDefaultValue = false)]
        public string ContactName { get; set; }

        /// <summary>
        /// Gets the phone number.
        /// </summary>
        [DataMember(Name = "phone", EmitDefaultValue = false)]
        public string Phone { get; set; }

        /// <summary>
        /// Gets the email address.
        /// </summary>
        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class Contact {");
            // String concatenation prints a null field as empty, so every line is written even
            // when the contact is blank.
            sb.AppendLine("\tContactName: " + ContactName);
            sb.AppendLine("\tPhone: " + Phone);
            sb.AppendLine("\tEmail: " + Email);
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <see cref="Object.ToString()"/>
        public virtual string ToJson() => JsonConvert.SerializeObject(this, Formatting.Indented);

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // An exact runtime type match keeps a Contact from equalling a CompanyCreate that
            // shares the same contact values.
            return obj != null && (obj.GetType() == GetType()) && Equals((Contact)obj);
        }

        /// <see cref="IEquatable{Contact}.Equals(Contact)" />
        public virtual bool Equals(Contact other)
        {
            // A null other gives false and the same reference gives true; otherwise name, phone
            // and email must all match in that order.
            bool equals = other != null && (ReferenceEquals(this, other) ||
                ContactName.IsEqual(other.ContactName) &&
                Phone.IsEqual(other.Phone) &&
                Email.IsEqual(other.Email));

            return equals;
        }

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            const int multiplyComponents = 41;
            const int prime = 59;

            // With all three fields null the hash stays 41. With only Email set it becomes 41*59 +
            // Email hash, which is 2419 + Email hash.
            int hash = multiplyComponents;
            // Each null field is skipped rather than dereferenced, so a null field contributes
            // nothing.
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

            return hash;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(Contact left, Contact right)
        {
            // Two null contacts are equal and a single null is not; otherwise the type-checked
            // Equals(object) decides.
            bool equals = Equals(left, right);

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(Contact left, Contact right)
        {
            // Negating the static comparison keeps != as the exact opposite of == in every case,
            // including nulls.
            bool equals = !Equals(left, right);

            // CodeCoverage
            return equals;
        }
    }
}
