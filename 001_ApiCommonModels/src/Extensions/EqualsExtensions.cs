using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Api.Common.Models.Extensions
{
    /// <summary>
    /// Extensions class for Equals methods.
    /// </summary>
    public static class EqualsExtensions
    {
        /// <summary>
        /// Check given type values and do default Equals for value types, and Equals with referenceEquals for reference types. 
        /// </summary>
        /// <typeparam name="T">Type of objects to compare.</typeparam>
        /// <param name="current">Current object.</param>
        /// <param name="other">Other object to compare.</param>
        public static bool IsEqual<T>(this T current, T other)
        {
            // Value types start as equal-so-far, so Equals is called directly. A nullable value
            // type counts as a value type, and calling Equals on an empty nullable does not throw.
            var areEquals = true;

            //Use different comparing depending on we check value type or reference type.
            if (typeof(T).IsValueType == false)
            {
                // For reference types, a null current gives false before Equals is called,
                // avoiding a NullReferenceException. This means two nulls are not equal here;
                // callers test == first to cover that case.
                areEquals = current != null;
            }

            return areEquals && current.Equals(other);
        }

        /// <summary>
        /// Method for string type to compare with System.StringComparison mode and check reference equality. 
        /// </summary>
        /// <param name="current">Current string to compare.</param>
        /// <param name="other">Other string to compare.</param>
        public static bool IsEqual(this string current, string other)
        {
            // Two nulls, or the same instance, are equal. The comparison is otherwise ordinal, so
            // it is case- and culture-sensitive: "a" differs from "A".
            return ReferenceEquals(current, other) || current != null && current.Equals(other, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Method for enumerable types to check SequenceEqual.
        /// </summary>
        /// <typeparam name="T">Type of objects to compare.</typeparam>
        /// <param name="current">Current collection.</param>
        /// <param name="other">Other collection to compare.</param>
        public static bool IsEqual<T>(this IEnumerable<T> current, IEnumerable<T> other)
        {
            // Both null counts as equal, and exactly one null as unequal. SequenceEqual is
            // order-sensitive, so [1, 2] and [2, 1] differ. Overload resolution prefers the
            // generic T overload when the argument's static type is a concrete collection, so this
            // one applies only when the argument is typed as IEnumerable<T>.
            return (current == null && other == null) || (current != null && other != null && current.SequenceEqual(other));
        }
    }
}
