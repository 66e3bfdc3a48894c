using System.Globalization;

namespace Syvilin.Bat1.Ui.Helpers
{
    public static class NumberHelper
    {
        /// <summary>
        /// Parses a number typed with either a dot or a comma as the decimal separator, whatever the
        /// current culture, e.g. "1,5" and "1.5" both give 1.5. Group separators are not accepted.
        /// </summary>
        public static bool TryGetDoubleInvariant(string value, out double result)
        {
            if (value == null)
            {
                result = 0;
                return false;
            }

            return double.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
