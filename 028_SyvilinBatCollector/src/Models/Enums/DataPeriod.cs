namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent an enumeration for events data period.
    /// </summary>
    public enum DataPeriod
    {
        /// <summary>
        /// All events for current hour.
        /// </summary>
        Hour,

        /// <summary>
        /// All events for current day.
        /// </summary>
        Day,

        /// <summary>
        /// All events for current week.
        /// </summary>
        Week
    }
}
