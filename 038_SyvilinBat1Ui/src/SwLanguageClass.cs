/*
 * Maps SwLanguage values to their native display names and to culture codes, and back.
 * GetLanguageStrings builds a sorted list of names for a picker, GetLanguageCode turns a picked
 * name back into a value, and SetLanguage switches the resource strings and the UI thread's
 * culture to the chosen language.
 */
using Syvilin.Bat1.Library.Device.Models.Enums;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui
{
    public static class SwLanguageClass
    {
        /// <summary>
        /// Names are written in each language's own spelling; GetLanguageCode compares against
        /// these exact strings, so a name here and its match there must stay identical.
        /// </summary>
        private const string STR_ENGLISH = "English";
        private const string STR_CZECH = "Česky";
        private const string STR_PORTUGUESE = "Português";
        private const string STR_SPANISH = "Español";
        private const string STR_GERMAN = "Deutsch";
        private const string STR_FRENCH = "Français";
        private const string STR_FINNISH = "Suomi";
        private const string STR_RUSSIAN = "По-русски";
        private const string STR_TURKISH = "Turkce";
        private const string STR_JAPANESE = "ニホンゴ";
        private const string STR_POLISH = "Polski";
        private const string STR_ITALIAN = "Italiano";
        private const string STR_CHINESE = "中文";

        public static List<string> GetLanguageStrings()
        {
            List<string> result = new List<string>();

            // Walks every integer value from English to Chinese in turn; a value in that range
            // with no case in GetLanguageString would add an empty string.
            for (SwLanguage language = SwLanguage.English; language <= SwLanguage.Chinese; language++)
            {
                result.Add(GetLanguageString(language));
            }

            // Sorting with the default culture-aware comparer gives an alphabetical list, so a
            // name's position does not match its enum value and callers must map it back with
            // GetLanguageCode.
            result.Sort();

            return result;
        }

        public static string GetLanguageString(SwLanguage language)
        {
            switch (language)
            {
                case SwLanguage.English:
                    return STR_ENGLISH;
                case SwLanguage.Czech:
                    return STR_CZECH;
                case SwLanguage.Portuguese:
                    return STR_PORTUGUESE;
                case SwLanguage.Spanish:
                    return STR_SPANISH;
                case SwLanguage.German:
                    return STR_GERMAN;
                case SwLanguage.French:
                    return STR_FRENCH;
                case SwLanguage.Finnish:
                    return STR_FINNISH;
                case SwLanguage.Russian:
                    return STR_RUSSIAN;
                case SwLanguage.Turkish:
                    return STR_TURKISH;
                case SwLanguage.Japanese:
                    return STR_JAPANESE;
                case SwLanguage.Polish:
                    return STR_POLISH;
                case SwLanguage.Italian:
                    return STR_ITALIAN;
                case SwLanguage.Chinese:
                    return STR_CHINESE;
                default:
                    // Unknown and any unmapped value give an empty string.
                    return "";
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison; any other text, including null, gives Unknown.
        /// </summary>
        public static SwLanguage GetLanguageCode(string languageStr)
        {
            if (languageStr == STR_ENGLISH)
                return SwLanguage.English;
            if (languageStr == STR_CZECH)
                return SwLanguage.Czech;
            if (languageStr == STR_PORTUGUESE)
                return SwLanguage.Portuguese;
            if (languageStr == STR_SPANISH)
                return SwLanguage.Spanish;
            if (languageStr == STR_GERMAN)
                return SwLanguage.German;
            if (languageStr == STR_FRENCH)
                return SwLanguage.French;
            if (languageStr == STR_FINNISH)
                return SwLanguage.Finnish;
            if (languageStr == STR_RUSSIAN)
                return SwLanguage.Russian;
            if (languageStr == STR_TURKISH)
                return SwLanguage.Turkish;
            if (languageStr == STR_JAPANESE)
                return SwLanguage.Japanese;
            if (languageStr == STR_POLISH)
                return SwLanguage.Polish;
            if (languageStr == STR_ITALIAN)
                return SwLanguage.Italian;
            if (languageStr == STR_CHINESE)
                return SwLanguage.Chinese;

            return SwLanguage.Unknown;
        }

        public static void SetLanguage(SwLanguage language)
        {
            string cultureName;
            switch (language)
            {
                case SwLanguage.Czech:
                    cultureName = "cs";
                    break;
                case SwLanguage.Portuguese:
                    cultureName = "pt";
                    break;
                case SwLanguage.Spanish:
                    cultureName = "es";
                    break;
                case SwLanguage.German:
                    cultureName = "de";
                    break;
                case SwLanguage.French:
                    cultureName = "fr";
                    break;
                case SwLanguage.Finnish:
                    cultureName = "fi";
                    break;
                case SwLanguage.Russian:
                    cultureName = "ru";
                    break;
                case SwLanguage.Turkish:
                    cultureName = "tr";
                    break;
                case SwLanguage.Japanese:
                    cultureName = "ja";
                    break;
                case SwLanguage.Polish:
                    cultureName = "pl";
                    break;
                case SwLanguage.Italian:
                    cultureName = "it";
                    break;
                case SwLanguage.Chinese:
                    cultureName = "zh";
                    break;
                default:
                    // Unknown and English, like any unmapped value, fall back to English.
                    cultureName = "en";
                    break;
            }

            // Uses neutral culture names such as "de" without a region, so resources fall back to
            // the neutral language files.
            CultureInfo cultureInfo = new CultureInfo(cultureName);

            // Only the resource culture and the current thread's UI culture change;
            // CurrentCulture, which drives number and date formats such as "N0" and "G", is left
            // as it was, and forms created before this call keep their text.
            Resources.Culture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
