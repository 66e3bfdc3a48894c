using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent a sensor Activity states.
    /// </summary>
    public enum SensorState
    {
        /// <summary>
        /// Indicates that sensor is inactive.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// Indicates that sensor is active.
        /// </summary>
        Active = 1,

        /// <summary>
        /// Select all item.
        /// </summary>
        All = int.MaxValue
    }
}
