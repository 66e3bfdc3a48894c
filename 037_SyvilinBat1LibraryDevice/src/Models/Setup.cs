namespace Syvilin.Bat1.Library.Device.Models
{
    using global::Bat1.Config;
    using Helpers;
    using Models.Enums;
    using Syvilin.Bat.Common.Units;

    /// <summary>
    /// Struktura obsahuje nastavení programu.
    /// </summary>
    public class Setup
    {
        /// <summary>
        /// Získá nebo nastaví jazyk.
        /// </summary>
        public SwLanguage Language { get; set; }

        /// <summary>
        /// Získá nebo nastaví nastavení CSV souboru.
        /// </summary>
        public CsvConfig CsvConfig;

        /// <summary>
        /// Získá nastavení pro CSV pro Excel.
        /// </summary>
        public readonly CsvConfig CsvConfigExcelTemplate;

        /// <summary>
        /// Získá nastavení pro CSV pro Open Office.
        /// </summary>
        public readonly CsvConfig CsvConfigOpenOfficeTemplate;

        /// <summary>
        /// Získá nebo nastaví jednotky pro ruční měření v aplikaci.
        /// </summary>
        public WeightUnits ManualUnits { get; set; }

        /// <summary>
        /// Získá nebo nastaví jednotky pro grafy.
        /// </summary>
        public WeightUnits CurveUnits { get; set; }

        /// <summary>
        /// Získá nebo nastaví formát exportu.
        /// </summary>
        public ExportFormat ExportFormat { get; set; }

        /// <summary>
        /// The templates are readonly fields set only here; SetDefaults copies the Excel template,
        /// so CsvConfig starts as a copy of it rather than a reference to it.
        /// </summary>
        public Setup()
        {
            // The Excel template uses a dot decimal separator with tab delimiters, while
            // OpenOffice uses the default separator with commas; both are UTF16.
            CsvConfigExcelTemplate.Template = CsvTemplate.EXCEL;
            CsvConfigExcelTemplate.DecimalSeparator = CsvDecimalSeparator.DOT;
            CsvConfigExcelTemplate.Delimiter = CsvDelimiter.TAB;
            CsvConfigExcelTemplate.Encoding = CsvEncoding.UTF16;

            CsvConfigOpenOfficeTemplate.Template = CsvTemplate.OPEN_OFFICE;
            CsvConfigOpenOfficeTemplate.DecimalSeparator = CsvDecimalSeparator.DEFAULT;
            CsvConfigOpenOfficeTemplate.Delimiter = CsvDelimiter.COMMA;
            CsvConfigOpenOfficeTemplate.Encoding = CsvEncoding.UTF16;

            SetDefaults();
        }

        /// <summary>
        /// Nastaví základní vlastnosti, pokud nejsou definovány.
        /// </summary>
        public void SetDefaults()
        {
            // Can be called again later to reset program settings; the CSV templates are left
            // untouched.
            Language = SwLanguage.UNDEFINED;
            ManualUnits = WeightUnits.KILOGRAM;
            CurveUnits = WeightUnits.KILOGRAM;
            ExportFormat = ExportFormat.BAT1;
            CsvConfig = CsvConfigExcelTemplate;
        }
    }
}
