/*
 * Builds a new list holding a Clone of each element in source order; a null source throws
 * ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syvilin.Bat1.Library.Device.Extensions
{
    public static class CloneExtension
    {
        public static List<T> Clone<T>(this IList<T> source) where T : ICloneable
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            return source.Select(s => (T)s.Clone()).ToList();
        }
    }
}
