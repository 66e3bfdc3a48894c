/*
 * Inclusive range checks for comparable values, with byte and ushort overloads that widen to int
 * so that int literals can serve as bounds.
 */
using System;
using System.Collections.Generic;

namespace Bat2.Module.Extensions
{
    internal static class ComparableExtensions
    {
        public static bool IsBetween<T>(this T item, T start, T end) where T : IComparable, IComparable<T>
        {
            // Both ends count, so 5.IsBetween(1, 5) is true.
            return Comparer<T>.Default.Compare(item, start) >= 0
                   && Comparer<T>.Default.Compare(item, end) <= 0;
        }

        public static bool IsBetween(this byte item, int start, int end) => ((int)item).IsBetween(start, end);

        public static bool IsBetween(this ushort item, int start, int end) => ((int)item).IsBetween(start, end);
    }
}
