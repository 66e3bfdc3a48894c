using System;
using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent set of supported scale types.
    /// </summary>
    public enum ScaleType
    {
        /// <summary>
        /// Indicates that scale is BAT2 GSM type.
        /// </summary>
        /// <remarks>
        /// Obsolete. GSM device is also obsoleted.
        /// </remarks>
        [Obsolete("GSM scale is no longer supported due to modem device is also obsoleted")]
        Bat2Gsm,

        /// <summary>
        /// Indicates that scale is BAT2 MODBUS type.
        /// </summary>
        Bat2Modbus
    }
}
