/*
 * Builds, but does not throw, an ArgumentOutOfRangeException for a value outside an allowed range.
 */
using System;

namespace Bat2.Module.Utils
{
    static class Exceptions
    {
        public static ArgumentOutOfRangeException BetweenException<T>(string property, T min, T max, T current, string or = "")
        {
            // With or set to "0", property Filter, range 1 to 40 and value 50 give "Filter must be
            // between 1 and 40 or 0. Current value 50."
            var orText = string.IsNullOrEmpty(or) ? "" : " or " + or;

            string text = $"{property} must be between {min} and {max}{orText}. Current value {current}.";

            return new ArgumentOutOfRangeException(property, text);
        }
    }
}
