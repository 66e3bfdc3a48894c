using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent an enumeration for displayed units of weight measurement.
    /// </summary>
    public enum WeightUnit
    {
        /// <summary>
        /// Gram unit of weight.
        /// </summary>
        Gram = 0,

        /// <summary>
        /// Kilogram unit of weight.
        /// </summary>
        Kilogram = 1,

        /// <summary>
        /// Pound unit of weight.
        /// </summary>
        Pound = 2
    }
}
