using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent an enumeration for date format representation.
    /// </summary>
    public enum DateFormat
    {
        /// <summary>
        /// Date represented in format DD-MM-YY.
        /// </summary>
        DDMMYY,

        /// <summary>
        /// Date represented in format YYYY-MM-DD.
        /// </summary>
        YYYYMMDD,

        /// <summary>
        /// Date represented in format DD-MM-YYYY.
        /// </summary>
        DDMMYYYY
    }
}
