/*
 * Holds the firmware and hardware versions of a scale configuration; the firmware major number is
 * fixed at 8, and the hardware version starts at 0.0 until it is set from a number.
 */
using System;
using System.Linq;

namespace Syvilin.Bat1.Library.Device.Models.Version
{
    public struct ScaleConfigVersion
    {
        public System.Version Firmware;
        public System.Version Hardware;

        public ScaleConfigVersion(int minorVersion)
        {
            Firmware = new System.Version(8, minorVersion, 0);
            Hardware = new System.Version();
        }

        /// <summary>
        /// Splits the number into decimal digits, so 23 becomes hardware 2.3; any number that does
        /// not have exactly two digits leaves Hardware unchanged.
        /// </summary>
        public void SetHardwareVersionFromNumber(int hwNumber)
        {
            int[] digits = hwNumber.ToString().Select(s => int.Parse(s.ToString())).ToArray();

            if (digits.Length == 2) Hardware = new System.Version(digits[0], digits[1]);
        }
    }
}
