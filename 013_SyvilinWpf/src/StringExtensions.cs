using System;
using System.Text;

namespace Syvilin.Wpf
{
    /// <summary>
    /// The string overloads with a StringComparison that .NET Framework 4.8 lacks.
    /// </summary>
    internal static class StringExtensions
    {
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            // An empty value is found at index 0, so it returns true.
            return source.IndexOf(value, comparisonType) >= 0;
        }

        public static string Replace(this string source, string oldValue, string newValue, StringComparison comparisonType)
        {
            if (oldValue == null) throw new ArgumentNullException(nameof(oldValue));
            // An empty oldValue would match at every position and the search would never advance.
            if (oldValue.Length == 0) throw new ArgumentException("The value to replace must not be empty.", nameof(oldValue));

            var result = new StringBuilder();
            var start = 0;
            int found;
            while ((found = source.IndexOf(oldValue, start, comparisonType)) >= 0)
            {
                result.Append(source, start, found - start).Append(newValue);
                // Searching resumes after the match, so inserted text is never searched again:
                // "aaa" with "aa" replaced by "b" gives "ba".
                start = found + oldValue.Length;
            }

            // Appends the text after the last match, or the whole source when nothing matched.
            return result.Append(source, start, source.Length - start).ToString();
        }
    }
}
