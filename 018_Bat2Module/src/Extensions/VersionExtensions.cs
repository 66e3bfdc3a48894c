/*
 * Converts firmware versions between System.Version and a packed ushort whose high and low bytes
 * hold major and minor as hex digits, and uses that value to choose between 11x and 15x behaviour.
 */
using System;
using Bat2.Module.Model.Enums;

namespace Bat2.Module.Extensions
{
    internal static class VersionExtensions
    {
        public static bool Is11xVersion(this ushort version)
        {
            // 336 is 0x0150, so packed versions below 1.50 count as 11x.
            return version < 336;
        }

        public static bool Is11xVersion(this Version version)
        {
            return version.Parse().Is11xVersion();
        }

        public static T Value<T>(this ushort version, T v11xValue, T v15xValue)
        {
            return version.Is11xVersion() ? v11xValue : v15xValue;
        }

        public static Version Parse(this ushort version)
        {
            // Each byte is printed in hex and read back as decimal: 0x0150 gives "1" and "50", so
            // 1.50. A byte containing a hex letter fails to parse, and null is returned.
            if (int.TryParse(((version >> 8) & 0xff).ToString("x"), out var major) &&
                int.TryParse((version & 0xff).ToString("x"), out var minor))
            {
                return new Version(major, minor);
            }

            return null;
        }
        public static Version Parse(this ConfigVersion version)
        {
            return ((ushort) version).Parse();
        }

        /// <summary>
        /// Parse Version to ushort
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static ushort Parse(this Version version)
        {
            // The reverse step: 1.50 becomes "150", which is read as hex 0x0150; minor is padded
            // to two digits.
            return Convert.ToUInt16($"{version.Major}{version.Minor:00}", 16);
        }
    }
}
