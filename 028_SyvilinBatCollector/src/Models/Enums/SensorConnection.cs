using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent a sensor connection state.
    /// </summary>
    public enum SensorConnection
    {
        /// <summary>
        /// Indicates that sensor is inactive.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// Indicates that sensor is connected.
        /// </summary>
        Connected = 1,

        /// <summary>
        /// Select all item.
        /// </summary>
        All = int.MaxValue
    }
}
