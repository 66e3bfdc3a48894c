using System;

namespace Calvolor.Drivers.Installer.Models
{
    /// <summary>
    /// Values are distinct bits so they can be combined, e.g. Usb | Com is 5; there is no zero
    /// member.
    /// </summary>
    [Flags]
    public enum CalvolorDrivers
    {
        /// <summary>
        /// Usb standard driver
        /// </summary>
        Usb = 1,

        /// <summary>
        /// Usb legacy driver
        /// </summary>
        UsbLegacy = 2,

        /// <summary>
        /// Com driver
        /// </summary>
        Com = 4
    }
}
