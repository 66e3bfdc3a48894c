/*
 * Tests the driver installer's parsing of a Windows pnputil listing, the report made from the
 * parsed drivers, and the command line built to install or remove driver packages. Listing holds
 * four driver blocks separated by blank lines. Their dates come in three formats, and one block is
 * from another provider with a date that is not a date, so the parser must pick out only the
 * wanted provider's blocks. The parsed drivers are passed to the parser's second Parse overload to
 * get a report that sorts them into USB, COM and legacy USB drivers.
 */
using System;
using System.Linq;
using Calvolor.Drivers.Installer;
using Calvolor.Drivers.Installer.Models;
using Common.Drivers.Installer;
using Xunit;

namespace Syvilin.Tests
{
    public class DriversInstallerTests
    {
        private const string Listing =
            "Microsoft PnP Utility\r\n\r\n" +
            "Published name :            oem1.inf\r\nDriver package provider :   CALVOLOR\r\nClass :                     Universal Serial Bus controllers\r\n" +
            "Driver version and date :   08/16/2017 2.12.28\r\nSigner name :               Microsoft Windows Hardware Compatibility Publisher\r\n\r\n" +
            "Published name :            oem2.inf\r\nDriver package provider :   Calvolor\r\nClass :                     Ports (COM & LPT)\r\n" +
            "Driver version and date :   2017-08-16 2.12.28\r\nSigner name :               Microsoft Windows Hardware Compatibility Publisher\r\n\r\n" +
            "Published name :            oem3.inf\r\nDriver package provider :   CALVOLOR\r\nClass :                     Universal Serial Bus controllers\r\n" +
            "Driver version and date :   16.08.2009 2.4.16\r\nSigner name :               SYVILIN s.r.o.\r\n\r\n" +
            "Published name :            oem4.inf\r\nDriver package provider :   Other Vendor\r\nClass :                     Display\r\n" +
            "Driver version and date :   bad date\r\nSigner name :               Other\r\n\r\n";

        [Fact]
        public void PnPutilListingIsParsedForTheProvider()
        {
            var drivers = new CalvolorPnPutilParser().Parse(Listing).ToList();

            // The fourth block, from another provider, is left out, while the provider name is
            // matched in both upper and mixed case.
            Assert.Equal(new[] { "oem1.inf", "oem2.inf", "oem3.inf" }, drivers.Select(d => d.PublishedInfName));
            // The year-first and day-first date formats parse to the same day as the month-first
            // one.
            Assert.Equal(new DateTime(2017, 8, 16), drivers[1].Date);
            Assert.Equal(new DateTime(2009, 8, 16), drivers[2].Date);
            // A three-part version from the listing becomes a four-part Version with revision 0.
            Assert.Equal(new Version(2, 12, 28, 0), drivers[0].Version);
            // A listing may end right after the last driver's signer line.
            var endingAtLastSigner = Listing.Substring(0, Listing.IndexOf("Published name :            oem4.inf")).TrimEnd();
            // Cut before the fourth block and trimmed, the text ends on the third signer line, and
            // all three drivers are still found.
            Assert.Equal(3, new CalvolorPnPutilParser().Parse(endingAtLastSigner).Count());
        }

        [Fact]
        public void DriverReportClassifiesUsbComAndLegacy()
        {
            var parser = new CalvolorPnPutilParser();
            // The same parser turns the driver list into a report, returned as a base type and
            // cast back.
            var report = (CalvolorReport)parser.Parse(parser.Parse(Listing));

            Assert.True(report.IsCalvolorUsbDriverInstalled);
            Assert.Equal("oem1.inf", report.GetCalvolorUsbDrivers().Single().PublishedInfName);
            Assert.True(report.IsCalvolorComDriverInstalled);
            Assert.Equal("oem2.inf", report.GetCalvolorComDrivers().Single().PublishedInfName);
            Assert.True(report.IsLegacyUsbDriverInstalled);
            // The third driver has another signer and an older version, and the report names it as
            // the legacy USB driver.
            Assert.Equal("oem3.inf", report.LegacyUsbDriver.PublishedInfName);
            // An empty driver list gives a report with no USB driver installed.
            Assert.False(((CalvolorReport)parser.Parse(Enumerable.Empty<Common.Drivers.Installer.Models.DriverInfo>())).IsCalvolorUsbDriverInstalled);
        }

        [Fact]
        public void PnPutilCommandChainsEachDriverAndRefusesNone()
        {
            var pnputil = new PnPutil(new CalvolorPnPutilParser());
            var install = pnputil.CreatePnPutilCommand(OperationType.Install, new[] { "a.inf", "b.inf" });

            Assert.StartsWith("/c ", install);
            // Each driver gets its own pnputil call, joined by "& ", and the last call has no
            // separator after it.
            Assert.Contains("-i -a \"a.inf\"& ", install);
            Assert.EndsWith("-i -a \"b.inf\"", install);
            // Uninstalling uses -d with -f for the published name.
            Assert.Contains("-d \"oem7.inf\" -f", pnputil.CreatePnPutilCommand(OperationType.Uninstall, new[] { "oem7.inf" }));
            // An empty driver list throws ArgumentException rather than building a command with no
            // driver.
            var error = Assert.Throws<ArgumentException>(() => pnputil.CreatePnPutilCommand(OperationType.Install, new string[0]));
            Assert.StartsWith("Driver Name must be provided", error.Message);
        }
    }
}
