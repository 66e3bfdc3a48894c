/*
 * Extends the general response with optional offset, limit and size paging values, each left out
 * of the serialised output when null, and adds them to the inherited text, equality and hash
 * logic. Typed equality first defers to the base response comparison and only then checks the
 * three paging fields. The hash starts from the base hash and folds in each paging value that is
 * set, so two pages with different offsets usually hash differently.
 */
using Api.Common.Models.Extensions;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Bat.Api.Models
{
    /// <summary>
    /// Response representing a paginated list
    /// </summary>
    [DataContract]
    public class ApiPaginatedResponse : ApiResponse, IEquatable<ApiPaginatedResponse>
    {
        /// <summary>
        /// The offset
        /// </summary>
        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public int? Offset { get; set; }

        /// <summary>
        /// The limit of resources
        /// </summary>
        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public int? Limit { get; set; }

        /// <summary>
        /// The page size
        /// </summary>
        [DataMember(Name = "size", EmitDefaultValue = false)]
        public int? Size { get; set; }

        /// <see cref="Object.ToString()"/>
        public override string ToString()
        {
            // The text repeats the inherited Code, Message and Data, then adds the paging fields;
            // unset nullable values and a null Data print as empty.
            var sb = new StringBuilder();
            sb.AppendLine("class ApiPaginatedResponse {");
            sb.AppendLine($"\t{nameof(Code)}: {Code}");
            sb.AppendLine($"\tMessage: {Message}");
            sb.AppendLine($"\t{nameof(Offset)}: {Offset}");
            sb.AppendLine($"\t{nameof(Limit)}: {Limit}");
            sb.AppendLine($"\t{nameof(Size)}: {Size}");
            sb.AppendLine($"\t{nameof(Data)}: {Data}");
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <see cref="IEquatable{ApiPaginatedResponse}.Equals(ApiPaginatedResponse)" />
        public bool Equals(ApiPaginatedResponse other)
        {
            // For a null other, the base comparison chain returns false and && stops there, so
            // other.Offset is never read.
            return base.Equals(other) && Offset.IsEqual(other.Offset) && Limit.IsEqual(other.Limit) && Size.IsEqual(other.Size);
        }

        /// <see cref="Object.Equals(object obj)" />
        public override bool Equals(object obj) => Equals(obj as ApiPaginatedResponse);

        /// <see cref="Object.GetHashCode()" />
        public override int GetHashCode()
        {
            // If the base hash is 2823 and only Offset is set to 0, the result is 2823*59 + 0 =
            // 166557; Limit and Size add nothing while null.
            int hash = base.GetHashCode();
            if (Offset != null)
            {
                hash = (hash * 59) + Offset.GetHashCode();
            }
            if (Limit != null)
            {
                hash = (hash * 59) + Limit.GetHashCode();
            }
            if (Size != null)
            {
                hash = (hash * 59) + Size.GetHashCode();
            }

            return hash;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator ==(ApiPaginatedResponse left, ApiPaginatedResponse right)
        {
            // The static object.Equals handles the null cases first: two nulls are equal and a
            // single null is not. Only then does it call the overridden Equals(object), which
            // casts with as.
            bool equals = Equals(left, right);

            return equals;
        }

        /// <see cref="Object.Equals(object obj)" />
        public static bool operator !=(ApiPaginatedResponse left, ApiPaginatedResponse right)
        {
            // The result is the negation of the same static comparison, so != always gives the
            // opposite of ==.
            bool equals = !Equals(left, right);

            return equals;
        }
    }
}
