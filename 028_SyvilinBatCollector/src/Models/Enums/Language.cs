using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent an enumeration for measurement displayed language.
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// International english.
        /// </summary>
        English,

        /// <summary>
        /// Deutsch.
        /// </summary>
        German,

        /// <summary>
        /// Français.
        /// </summary>
        French,

        /// <summary>
        /// Česky.
        /// </summary>
        Czech
    }
}
