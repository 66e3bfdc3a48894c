namespace Syvilin.Bat1.Library.Device.Models
{
    using global::Bat1;
    using global::Bat1.Config;

    /// <summary>
    /// Struktura obsahuje nastavení země.
    /// </summary>
    public struct CountryData
    {
        /// <summary>
        /// Získá název země.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální lokalizace.
        /// </summary>
        public Country Country { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální jazyk.
        /// </summary>
        public global::Bat1.Config.Language Language { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální formát data.
        /// </summary>
        public DateFormat DateFormat { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální datový oddělovač 1.
        /// </summary>
        public char DateSeparator1 { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální datový oddělovač 2.
        /// </summary>
        public char DateSeparator2 { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální formát času.
        /// </summary>
        public TimeFormat TimeFormat { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální časový oddělovač.
        /// </summary>
        public char TimeSeparator { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální režim letních časů.
        /// </summary>
        public DstType DaylightSavingMode { get; set; }

        /// <summary>
        /// Copies every field as given; unlike SetCountry, nothing here is looked up in the country
        /// table, so the values need not agree with the locale of the country passed.
        /// </summary>
        public CountryData(string title, Country country, global::Bat1.Config.Language language, DateFormat dateFormat, char dateSeparator1, char dateSeparator2, TimeFormat timeFormat, char timeSeparator, DstType daylightSavingMode)
        {
            Title = title;
            Country = country;
            Language = language;
            DateFormat = dateFormat;
            DateSeparator1 = dateSeparator1;
            DateSeparator2 = dateSeparator2;
            TimeFormat = timeFormat;
            TimeSeparator = timeSeparator;
            DaylightSavingMode = daylightSavingMode;
        }

        /// <summary>
        /// Převezme z databáze data lokalizace, která je předána v parametru.
        /// </summary>
        /// <param name="country">Lokalizace z enumerátoru Country (např. Country.CzechRepublic).</param>
        public void SetCountry(Country country)
        {
            // Title becomes the enum member name, not a localized display name.
            Title = country.ToString();
            // The indexer throws KeyNotFoundException when the table has no entry for the country,
            // and that happens before any field after Title is changed, leaving Title already
            // overwritten.
            Dictionary<Country, LocaleSettings> countryLocale = CountryTable.GetCountryLocale();
            // Language sits on the locale entry itself, while the date, time and daylight saving
            // values come from its Settings member.
            Language = countryLocale[country].Language;
            DateFormat = countryLocale[country].Settings.DateFormat;
            DateSeparator1 = countryLocale[country].Settings.DateSeparator1;
            DateSeparator2 = countryLocale[country].Settings.DateSeparator2;
            TimeFormat = countryLocale[country].Settings.TimeFormat;
            TimeSeparator = countryLocale[country].Settings.TimeSeparator;
            DaylightSavingMode = countryLocale[country].Settings.DstType;
            Country = country;
        }
    }
}
