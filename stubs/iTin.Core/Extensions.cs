// Stand-in for iTin.Core (not served here), with only the extension methods 024 calls:
// ToObservableCollection and removing one element from an array.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace iTin.Core
{
    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            if (items == null) throw new ArgumentNullException(nameof(items));
            return new ObservableCollection<T>(items);
        }
    }

    public static class ArrayExtensions
    {
        /// <summary>
        /// A new array without the element at index; the given array is left as it is.
        /// </summary>
        public static T[] RemoveAt<T>(this T[] array, int index)
        {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (index < 0 || index >= array.Length) throw new ArgumentOutOfRangeException(nameof(index));
            var result = new T[array.Length - 1];
            Array.Copy(array, 0, result, 0, index);
            Array.Copy(array, index + 1, result, index, array.Length - index - 1);
            return result;
        }
    }
}

namespace iTin.Core.Collections
{
    /// <summary>
    /// 024 imports this namespace without using any of its types; a namespace exists only with a
    /// type in it.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
