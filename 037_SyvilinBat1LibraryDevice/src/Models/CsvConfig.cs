namespace Syvilin.Bat1.Library.Device.Models
{
    using Models.Enums;

    /// <summary>
    /// Struktura obsahuje nastavení CSV souboru.
    /// </summary>
    public struct CsvConfig
    {
        /// <summary>
        /// Získá nebo nastaví šablonu. Podle ní bude soubor vytvořen pro Excel nebo Open Office.
        /// </summary>
        public CsvTemplate Template { get; set; }

        /// <summary>
        /// Získá nebo nastaví oddělovač sloupců.
        /// </summary>
        public CsvDelimiter Delimiter { get; set; }

        /// <summary>
        /// Získá nebo nastaví oddělovač desetinných míst.
        /// </summary>
        public CsvDecimalSeparator DecimalSeparator { get; set; }

        /// <summary>
        /// Získá nebo nastaví codepage.
        /// </summary>
        public CsvEncoding Encoding { get; set; }
    }
}
