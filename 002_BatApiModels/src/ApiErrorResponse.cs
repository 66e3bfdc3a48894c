/*
 * Carries an error status code and message as a data contract serialised under the names code and
 * message, and gives it a text form, an indented JSON form and value equality. Equality and
 * hashing both use the same two fields, so instances that compare equal also hash alike. The ==
 * and != operators go through the static object.Equals, which reaches the type-checked object
 * override and from there the typed Equals.
 */
using Api.Common.Models.Extensions;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Api error response
    /// </summary>
    [DataContract]
    public class ApiErrorResponse : IEquatable<ApiErrorResponse>
    {
        /// <summary>
        /// <see cref="HttpStatusCode" />
        /// </summary>
        [DataMember(Name = "code")]
        public int Code { get; set; }

        /// <summary>
        /// Error message
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            // Each field goes on its own tab-indented line between the class header and the
            // closing brace, and string concatenation prints a null Message as empty.
            var sb = new StringBuilder();
            sb.AppendLine("class ApiErrorResponse {");
            sb.AppendLine($"\t{nameof(Code)}: {Code}");
            sb.AppendLine("\tMessage: " + Message);
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <see cref="Object.ToString()"/>
        public string ToJson() => JsonConvert.SerializeObject(this, Formatting.Indented);

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // Requiring the exact runtime type means a derived response never equals a plain error
            // response, even when Code and Message match.
            return obj != null && (obj.GetType() == GetType()) && Equals((ApiErrorResponse)obj);
        }

        /// <see cref="IEquatable{ApiErrorResponse}.Equals(ApiErrorResponse)" />
        public virtual bool Equals(ApiErrorResponse other)
        {
            // A null argument gives false before any field is read, and the same reference gives
            // true without any field comparison.
            bool equals = (other != null) && (ReferenceEquals(this, other) ||
                Code.IsEqual(other.Code) && Message.IsEqual(other.Message));

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            const int multiplyComponents = 41;
            const int prime = 59;

            // The hash starts from a seed of 41 and each field folds in as hash*59 + fieldHash;
            // for Code 404 with a null Message the result is 41*59 + 404 = 2823.
            int hash = multiplyComponents;
            hash = (hash * prime) + Code.GetHashCode();
            // A null Message adds nothing and is skipped rather than dereferenced.
            if (Message != null)
            {
                hash = (hash * prime) + Message.GetHashCode();
            }

            return hash;
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(ApiErrorResponse left, ApiErrorResponse right)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null; otherwise it calls the instance Equals(object).
            bool equals = Equals(left, right);

            // CodeCoverage
            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(ApiErrorResponse left, ApiErrorResponse right)
        {
            bool equals = !Equals(left, right);

            // CodeCoverage
            return equals;
        }
    }
}
