using System.Collections.Generic;
using System.Reflection;

namespace Syvilin.Bat1.Ui.Utilities.Extensions
{
    public static class CollectionExtensions
    {
        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// A new list with a shallow copy of each item, so editing an item of the copy leaves the
        /// source alone. Strings and value types are taken as they are.
        /// </summary>
        public static ICollection<T> Clone<T>(this ICollection<T> source)
        {
            var result = new List<T>(source.Count);
            foreach (T item in source)
            {
                if (item == null || item is string || typeof(T).IsValueType)
                {
                    result.Add(item);
                }
                else
                {
                    result.Add((T) MemberwiseCloneMethod.Invoke(item, null));
                }
            }

            return result;
        }
    }
}
