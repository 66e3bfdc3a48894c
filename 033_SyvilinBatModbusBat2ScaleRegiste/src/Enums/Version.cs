using System;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums
{
    /// <summary>
    /// Versions handled by the BAT2 system
    /// </summary>
    public enum Version
    {
        /// <summary>
        /// BAT2 Version 1.1.1
        /// </summary>
        V111 = 0x0111,

        /// <summary>
        /// BAT2 Version 1.5.0
        /// </summary>
        V150 = 0x0150,

        /// <summary>
        /// BAT2 Version 1.5.3
        /// </summary>
        V153 = 0x0153,

        /// <summary>
        /// BAT2 Version 1.6.0
        /// </summary>
        V160 = 0x0160,

        /// <summary>
        /// BAT2 Version 1.9.9
        /// </summary>
        V199 = 0x0199,
    }
}
