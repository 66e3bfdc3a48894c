namespace Syvilin.Bat1.Library.Device.Models.Language
{
    /// <summary>
    /// Converts between the language numbers of a scale's firmware and the ones the database
    /// stores. Scales of firmware 7 and 8 number their languages as the database does; a number
    /// that names no language is taken as English.
    /// </summary>
    public static class ScaleLanguage
    {
        public static ScaleLanguagesInDatabase ConvertToDatabase(int scaleLanguage, System.Version firmwareVersion)
        {
            if (firmwareVersion == null) throw new ArgumentNullException(nameof(firmwareVersion));

            return Enum.IsDefined(typeof(ScaleLanguagesInDatabase), scaleLanguage)
                ? (ScaleLanguagesInDatabase)scaleLanguage
                : ScaleLanguagesInDatabase.ENGLISH;
        }

        public static byte ConvertToScale(ScaleLanguagesInDatabase language, System.Version firmwareVersion)
        {
            if (firmwareVersion == null) throw new ArgumentNullException(nameof(firmwareVersion));

            return Enum.IsDefined(typeof(ScaleLanguagesInDatabase), language)
                ? (byte)language
                : (byte)ScaleLanguagesInDatabase.ENGLISH;
        }
    }
}
