using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent a type of source device.
    /// </summary>
    public enum SensorType
    {
        /// <summary>
        /// These numeric values are also parsed from strings by the converters, so renumbering
        /// changes how stored numbers are read.
        /// </summary>
        Bat2 = 0,
        Thermometer = 1,
        Hydrometer = 2,
        Co2 = 3,
        /// <summary>
        /// All is the maximum int so it can never collide with a real type.
        /// </summary>
        All = int.MaxValue
    }
}
