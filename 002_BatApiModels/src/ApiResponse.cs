using Api.Common.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Api representation of a response from an operation
    /// </summary>
    [DataContract]
    public class ApiResponse : ApiErrorResponse, IEquatable<ApiResponse>
    {
        /// <summary>
        /// The actual data
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public object Data { get; set; }

        /// <summary>
        /// Collection of related links
        /// </summary>
        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, string> Links { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("class ApiResponse {");
            sb.AppendLine($"\t{nameof(Code)}: {Code}");
            sb.AppendLine("\tMessage: " + Message);
            sb.AppendLine($"\t{nameof(Data)}: {Data}");
            // The dictionary is printed with its default ToString, so its entries do not appear in
            // this text.
            sb.AppendLine($"\t{nameof(Links)}: {Links}");
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj)
        {
            // The "as" cast turns any other type into null, and Equals then returns false for it.
            return Equals(obj as ApiResponse);
        }

        /// <summary>
        /// Returns true if ApiResponse instances are equal
        /// </summary>
        /// <param name="other">
        /// Instance of ApiResponse to be compared
        /// </param>
        /// <returns>
        /// Boolean
        /// </returns>
        public virtual bool Equals(ApiResponse other)
        {
            // Links and Data are compared through IsEqual, so the result depends on how that
            // extension compares a dictionary or a plain object.
            return base.Equals(other) && Links.IsEqual(other.Links) && Data.IsEqual(other.Data);
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>
        /// Hash code
        /// </returns>
        public override int GetHashCode()
        {
            // ReSharper disable NonReadonlyMemberInGetHashCode
            int hashCode = base.GetHashCode();
            // Data and Links are added only when they are non-null. A null field therefore
            // contributes nothing to the hash.
            if (Data != null)
            {
                hashCode = (hashCode * 59) + Data.GetHashCode();
            }
            if (Links != null)
            {
                // This uses the dictionary's own GetHashCode, so the value depends on that
                // dictionary instance.
                hashCode = (hashCode * 59) + Links.GetHashCode();
            }
            return hashCode;
            // ReSharper restore NonReadonlyMemberInGetHashCode
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(ApiResponse left, ApiResponse right)
        {
            // The static object.Equals handles null on either side before any virtual Equals runs.
            bool equals = Equals(left, right);

            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(ApiResponse left, ApiResponse right)
        {
            bool equals = !Equals(left, right);

            return equals;
        }
    }
}
