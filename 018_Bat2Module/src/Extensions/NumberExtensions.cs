/*
 * Scales floats to bytes and back, by default in tenths: 2.5f becomes 25, and 25 becomes 2.5.
 */
using System;

namespace Bat2.Module.Extensions
{
    internal static class NumberExtensions
    {
        public static byte AsByte(this float value, float multiplier = 10)
        {
            // Convert.ToByte rounds to the nearest value and throws OverflowException for results
            // outside 0 to 255.
            return Convert.ToByte(value * multiplier);
        }

        public static float AsFloat(this byte value, float multiplier = 0.1f)
        {
            return Convert.ToSingle(value * multiplier);
        }
    }
}
