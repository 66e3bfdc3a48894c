/*
 * Provides key-press tests that each accept backspace plus one of three sets: digits; digits and
 * the first character of the current culture's decimal separator; or the characters
 * CheckValue.CheckScaleChar allows.
 */
using System.Globalization;
using Syvilin.Bat1.Library.Device.Helpers;

namespace Syvilin.Bat1.Ui
{
    internal static class KeyFilter
    {
        /// <summary>
        /// Read on every call, so it follows culture changes; with "," as the separator, a '.' is
        /// rejected.
        /// </summary>
        public static char DecimalSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

        public static bool IsInt(char key)
        {
            return key == '\b' || char.IsDigit(key);
        }

        public static bool IsFloat(char key)
        {
            return key == '\b' || char.IsDigit(key) || key == DecimalSeparator;
        }

        public static bool IsScaleChar(char key)
        {
            return key == '\b' || CheckValue.CheckScaleChar(key, false);
        }
    }
}
