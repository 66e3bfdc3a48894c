/*
 * Exposes application, file-extension and company settings from the appSettings section of the
 * application configuration, each loaded once when the class is first used. Every field but
 * CompanyAddress is a single key lookup, so a missing key leaves that field null; CompanyAddress
 * is assembled from numbered keys by ParseMultiLineSettings.
 */
using System.Configuration;
using System.Text;

namespace Syvilin.Bat1.Ui
{
    public static class AppConfig
    {
        public static readonly string ApplicationName = ConfigurationManager.AppSettings["ApplicationName"];
        public static readonly string ApplicationNameSmall = ConfigurationManager.AppSettings["ApplicationNameSmall"];
        public static readonly string DatabaseFileExtension = ConfigurationManager.AppSettings["DatabaseFileExtension"];
        public static readonly string BackupFileExtension = ConfigurationManager.AppSettings["BackupFileExtension"];
        public static readonly string HardcopyFileExtension = ConfigurationManager.AppSettings["HardcopyFileExtension"];
        public static readonly string ExportFileExtension = ConfigurationManager.AppSettings["ExportFileExtension"];
        public static readonly string CompanyDirectory = ConfigurationManager.AppSettings["CompanyDirectory"];
        public static readonly string CompanyName = ConfigurationManager.AppSettings["CompanyName"];
        /// <summary>
        /// Reads at most six address lines, CompanyAddress1 through CompanyAddress6.
        /// </summary>
        public static readonly string CompanyAddress = ParseMultiLineSettings("CompanyAddress", 6);
        public static readonly string CompanyMail = ConfigurationManager.AppSettings["CompanyMail"];
        public static readonly string CompanyMailSubject = ConfigurationManager.AppSettings["CompanyMailSubject"];
        public static readonly string CompanyWeb = ConfigurationManager.AppSettings["CompanyWeb"];
        public static readonly string CompanyWebAddress = ConfigurationManager.AppSettings["CompanyWebAddress"];
        public static readonly string ApplicationDownloadLink = ConfigurationManager.AppSettings["ApplicationDownloadLink"];

        /// <summary>
        /// Joins the values of settingsName1, settingsName2 and so on up to settingsName plus
        /// linesCount with "\n", and stops at the first missing or empty key; keys 1 and 2 set with
        /// 3 missing give "line1\nline2", and a missing first key gives an empty string.
        /// </summary>
        private static string ParseMultiLineSettings(string settingsName, int linesCount)
        {
            var result = new StringBuilder();
            for (var i = 1; i <= linesCount; i++)
            {
                var key = ConfigurationManager.AppSettings[settingsName + i];
                // A missing key returns null here rather than an empty string, and ends the
                // lines the same way an empty one does.
                if (string.IsNullOrEmpty(key))
                {
                    break;
                }

                // The separator goes before every line after the first, so the result never ends
                // with a newline.
                if (i >= 2)
                {
                    result.Append("\n");
                }

                result.Append(key);
            }

            return result.ToString();
        }
    }
}
