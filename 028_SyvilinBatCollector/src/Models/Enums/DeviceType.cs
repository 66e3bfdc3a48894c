namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent set of all supported device types.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Indicates that the device is a scale.
        /// </summary>
        Scale,

        /// <summary>
        /// Indicates that the device is a sensor.
        /// </summary>
        Sensor
    }
}
