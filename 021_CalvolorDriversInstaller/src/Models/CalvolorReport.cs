using System.Collections.Generic;
using System.Linq;

namespace Calvolor.Drivers.Installer.Models
{
    using Common.Drivers.Installer.Models;

    /// <summary>
    /// Report structure about CALVOLOR drivers installed in the system.
    /// </summary>
    public class CalvolorReport
    {
        /// <summary>
        /// Kept as arrays so the getters return copies and callers cannot change the report's
        /// lists.
        /// </summary>
        private DriverInfo[] calvolorComDrivers;
        private DriverInfo[] calvolorUsbDrivers;
        private DriverInfo legacyUsbDriver;

        /// <summary>
        /// Gets a value indicating whether a CALVOLOR Usb driver is installed.
        /// </summary>
        public bool IsCalvolorUsbDriverInstalled { get; private set; }
        /// <summary>
        /// Gets a value indicating whether a CALVOLOR Com driver is installed.
        /// </summary>
        public bool IsCalvolorComDriverInstalled { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the CALVOLOR Usb Legacy driver is installed.
        /// </summary>
        public bool IsLegacyUsbDriverInstalled { get; private set; }

        /// <summary>
        /// Gets or sets the calvolor usb legacy driver.
        /// </summary>
        public DriverInfo LegacyUsbDriver
        {
            get => this.legacyUsbDriver;
            set
            {
                this.legacyUsbDriver = value;
                // Keeps IsLegacyUsbDriverInstalled in step with the property; set only through
                // this setter.
                this.IsLegacyUsbDriverInstalled = (value != null);
            }
        }

        /// <summary>
        /// Get CALVOLOR Usb Drivers
        /// </summary>
        /// <returns></returns>
        public DriverInfo[] GetCalvolorUsbDrivers()
        {
            // Returns null, not an empty array, when no usb drivers were set.
            return this.calvolorUsbDrivers?.ToArray();
        }

        /// <summary>
        /// Set the usb drivers installed
        /// </summary>
        /// <param name="drivers">The driver list.</param>
        public void SetCalvolorUsbDrivers(IEnumerable<DriverInfo> drivers)
        {
            if (drivers == null)
            {
                this.calvolorUsbDrivers = null;
                this.IsCalvolorUsbDriverInstalled = false;
                return;
            }

            // The input is enumerated twice, here and for Any, so a lazy sequence runs its query
            // again.
            this.calvolorUsbDrivers = drivers.ToArray();
            this.IsCalvolorUsbDriverInstalled = drivers.Any();
        }

        /// <summary>
        /// Get the Calvolor com drivers.
        /// </summary>
        /// <returns></returns>
        public DriverInfo[] GetCalvolorComDrivers()
        {
            // Returns null, not an empty array, when no com drivers were set.
            return this.calvolorComDrivers?.ToArray();
        }

        /// <summary>
        /// Set the com drivers installed
        /// </summary>
        /// <param name="drivers">The driver list.</param>
        public void SetCalvolorComDrivers(IEnumerable<DriverInfo> drivers)
        {
            if (drivers == null)
            {
                this.calvolorComDrivers = null;
                this.IsCalvolorComDriverInstalled = false;
                return;
            }

            // Enumerates the input twice; a lazy query is evaluated again by Any.
            this.calvolorComDrivers = drivers.ToArray();
            this.IsCalvolorComDriverInstalled = drivers.Any();
        }
    }
}
