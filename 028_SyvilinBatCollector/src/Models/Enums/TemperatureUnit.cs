namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent an enumeration for displayed units of temperature measurement.
    /// </summary>
    public enum TemperatureUnit
    {
        /// <summary>
        /// Celsius degree unit of temperature.
        /// </summary>
        Celsius = 0,

        /// <summary>
        /// Fahrenheit degree unit of temperature.
        /// </summary>
        Fahrenheit = 1
    }
}
