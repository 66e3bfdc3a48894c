/*
 * Equality helpers for values, strings and sequences. A value that implements IChangable<T> is
 * compared through its own IsEqualTo, strings are compared ordinally, and sequences are compared
 * position by position.
 */
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Extensions
{
    public static class EqualsExtensions
    {
        public static bool IsEqual<T>(this T current, T other)
        {
            var result = true;
            
            if (!typeof(T).IsValueType)
            {
                // For reference types, a null current is never equal to anything, even a null
                // other.
                result = current is not null;
            }
            
            if (current is IChangable<T> source)
            {
                return result && source.IsEqualTo(other);
            }

            // current.Equals is reached only when current is non-null or T is a value type.
            return result && current.Equals(other);
        }
        
        public static bool IsEqual(this string current, string other)
        {
            // Two nulls compare equal through object.Equals; otherwise the comparison is ordinal.
            return Equals(current, other) || current != null && current.Equals(other, System.StringComparison.Ordinal);
        }

        public static bool IsSequenceEqual<T>(this IEnumerable<T> col1, IEnumerable<T> col2)
        {
            if (col1 is null && col2 is null)
            {
                return true;
            }

            if (col1 is null || col2 is null)
            {
                return false;
            }

            var count1 = col1.Count();
            if (count1 != col2.Count())
            {
                return false;
            }

            // Order matters. Each pair goes through the generic IsEqual, even when T is string,
            // because the overload is bound at compile time.
            for (var i = 0; i < count1; i++)
            {
                if (col1.ElementAt(i).IsEqual(col2.ElementAt(i)) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
