/*
 * Translates between the hardware-module byte stored by a device and the HwVersion enum, picking
 * the encoding by firmware version: older firmware uses its own code table, newer firmware the
 * enum's numeric value.
 */
using Bat2.Module.Model.Enums;

namespace Bat2.Module.Extensions
{
    internal static class HwVersionExtensions
    {
        public static HwVersion GetHwVersion(this byte hwVersion, ushort fwVersion)
        {
            if (fwVersion.Is11xVersion())
            {
                // Codes outside 0 to 3 decode as NoModule.
                return hwVersion switch
                {
                    0 => HwVersion.Gsm,
                    1 => HwVersion.DacsLw1,
                    2 => HwVersion.Modbus,
                    3 => HwVersion.DacsAcs6,
                    _ => HwVersion.NoModule,
                };
            }
            return (HwVersion)hwVersion;
        }

        public static byte GetHwVersion(this HwVersion hwVersion, ushort fwVersion)
        {
            if (fwVersion.Is11xVersion())
            {
                // Any value other than the four listed encodes as 0, the same code as Gsm.
                return hwVersion switch
                {
                    HwVersion.Gsm => 0,
                    HwVersion.DacsLw1 => 1,
                    HwVersion.Modbus => 2,
                    HwVersion.DacsAcs6 => 3,
                    _=>0,
                };
            }
            return (byte)hwVersion;
        }

    }
}
