using System;
using System.Collections.Generic;
using System.Linq;

using Common.Drivers.Installer;
using Common.Drivers.Installer.Models;

using Calvolor.Drivers.Installer.Models;

namespace Calvolor.Drivers.Installer
{
    /// <summary>
    /// Sorts CALVOLOR drivers into standard usb, com and legacy groups by provider, signer, version and
    /// class name.
    /// </summary>
    public class CalvolorPnPutilParser :
        CommonPnPutilParser
    {
        public static readonly Version StandardUsbCalvolorMinVersion = new Version(2, 6, 0, 0);

        /// <summary>
        /// Create a report about the CALVOLOR driver installed in the system about
        /// com and usb variations including the legacy version.
        /// </summary>
        /// <param name="drivers">
        /// The drivers enumerated in the system in the form of <seealso cref="DriverInfo"/> struct.
        /// </param>
        /// <returns>
        /// The <seealso cref="CalvolorReport"/> including the information about the CALVOLOR Com, Usb, and Legacy (Usb) drivers.
        /// </returns>
        public override object Parse(IEnumerable<DriverInfo> drivers)
        {
            var report = new CalvolorReport();

            // Null or empty input still gives a report, with every installed flag false.
            if (drivers == null || !drivers.Any())
            {
                return report;
            }

            // Provider is compared upper-cased against CALVOLOR, so any casing matches; a null
            // Provider would throw.
            var calvolorDrivers = drivers.Where(w => w.Provider.ToUpperInvariant() == "CALVOLOR");
            if (!calvolorDrivers.Any())
            {
                return report;
            }

            // Usb means not signed by SYVILIN, at least the minimum version, and a class name without
            // COM.
            var standardUsbCalvolorDrivers = calvolorDrivers.Where(
                d => d.Signer.IndexOf("SYVILIN", StringComparison.OrdinalIgnoreCase) < 0
                     && d.Version >= StandardUsbCalvolorMinVersion
                     && d.ClassName.IndexOf("COM", StringComparison.OrdinalIgnoreCase) < 0);
            report.SetCalvolorUsbDrivers(standardUsbCalvolorDrivers);

            // Com drivers are not filtered by signer, so a SYVILIN-signed com driver appears here
            // too.
            var standardComCalvolorDrivers = calvolorDrivers.Where(
                d => d.Version >= StandardUsbCalvolorMinVersion
                     && d.ClassName.IndexOf("COM", StringComparison.OrdinalIgnoreCase) >= 0);

            report.SetCalvolorComDrivers(standardComCalvolorDrivers);

            // Legacy is chosen by signer alone with no version check; only the first match is
            // kept.
            report.LegacyUsbDriver = calvolorDrivers.FirstOrDefault(
                d => d.Signer.IndexOf("SYVILIN", StringComparison.OrdinalIgnoreCase) >= 0);

            return report;
        }

        /// <summary>
        /// Check the driver provider is CALVOLOR.
        /// </summary>
        /// <param name="provider">
        /// The driver provider.
        /// </param>
        /// <returns>
        /// The value <c>true</c> if <paramref name="provider"/> is CALVOLOR, <c>false</c> otherwise.
        /// </returns>
        protected override bool CheckProvider(string provider)
        {
            // Must match the provider filter in Parse.
            return provider.ToUpperInvariant() == "CALVOLOR";
        }
    }
}
