/*
 * Checks scale text one character at a time against the permitted-letter tables in Constants. The
 * text and name checks always use the legacy table, and a name must also be non-empty.
 */
using System.Linq;
using Bat1;

namespace Syvilin.Bat1.Library.Device.Helpers
{
    public static class CheckValue
    {
        private static bool CheckScaleChar(char ch, char[] validChars)
        {
            return validChars.Any(validChar => ch == validChar);
        }

        public static bool CheckScaleChar(char ch, bool legacyCheck)
        {
            char[] validChars = legacyCheck
                ? Constants.PermittedInputLetersOldScales
                : Constants.PermittedInputLeters;
            return CheckScaleChar(ch, validChars);
        }

        public static bool CheckScaleText(string text)
        {
            // Empty text passes because All is true on an empty sequence, and a null string
            // throws.
            return text.All(t => CheckScaleChar(t, true));
        }

        public static bool CheckScaleName(string name)
        {
            return !string.IsNullOrEmpty(name) && CheckScaleText(name);
        }
    }
}
