/*
 * Classifies a file name by the text after its last dot, comparing that text with the extensions
 * configured in AppConfig and with the fixed "csv".
 */
using System;

namespace Syvilin.Bat1.Ui
{
    public static class FileExtension
    {
        public const string EXPORT_CSV = "csv";
        public static readonly string DATABASE = AppConfig.DatabaseFileExtension;
        public static readonly string BACKUP = AppConfig.BackupFileExtension;
        public static readonly string HARDCOPY = AppConfig.HardcopyFileExtension;
        public static readonly string EXPORT_BAT1 = AppConfig.ExportFileExtension;

        public static Filetype GetFileType(string fileName)
        {
            // A name without any dot is Unknown; with several dots, as in "a.b.csv", only "csv"
            // counts.
            var start = fileName.LastIndexOf(".", StringComparison.Ordinal);

            if (start < 0)
            {
                return Filetype.Unknown;
            }

            var extension = fileName.Substring(start + 1, fileName.Length - 1 - start);

            // string.Equals here is ordinal and case-sensitive, so "CSV" is Unknown. The checks
            // run in this order, so if two configured extensions were equal, the earlier type
            // would win.
            if (extension.Equals(DATABASE))
            {
                return Filetype.Database;
            }

            if (extension.Equals(BACKUP))
            {
                return Filetype.Backup;
            }

            if (extension.Equals(HARDCOPY))
            {
                return Filetype.Hardcopy;
            }

            if (extension.Equals(EXPORT_BAT1))
            {
                return Filetype.ExportBat1;
            }

            if (extension.Equals(EXPORT_CSV))
            {
                return Filetype.ExportCsv;
            }

            return Filetype.Unknown;
        }
    }
}
