using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Syvilin.Wpf.Localization
{
    public enum Language
    {
        EnUs,
        DeDe
    }

    /// <summary>
    /// The program's language and its translated strings; XAML binds to the indexer
    /// ([Key]), which follows a change of Language.
    /// </summary>
    public class TranslationSource : INotifyPropertyChanged
    {
        private Language language;

        public static TranslationSource Instance { get; } = new TranslationSource();

        /// <summary>
        /// The program's resources, which the indexer reads.
        /// </summary>
        public static ResourceManager ResManager { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public Language Language
        {
            get => language;
            set
            {
                if (language == value) return;
                language = value;
                // An empty name refreshes every binding to this source, the indexer too.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                switch (Language)
                {
                    case Language.EnUs: return CultureInfo.GetCultureInfo("en-US");
                    case Language.DeDe: return CultureInfo.GetCultureInfo("de-DE");
                    default: throw new ArgumentOutOfRangeException(nameof(Language), Language, null);
                }
            }
        }

        public string this[string key] => ResManager?.GetString(key, CurrentCulture);
    }
}
