using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Common.Drivers.Installer;
using Common.Drivers.Installer.Models;

using Calvolor.Drivers.Installer.Models;

namespace Calvolor.Drivers.Installer
{
    /// <summary>
    /// Wraps the system driver tool for CALVOLOR drivers; reports come from the parser, and install or
    /// uninstall commands run elevated through cmd.exe.
    /// </summary>
    public class CalvolorManager : ICalvolorDriverManager
    {
        /// <summary>
        /// Bundled inf file names looked up under the Drivers\calvolor folder next to the entry
        /// assembly when installing by flags.
        /// </summary>
        private const string CalvolorCom = "ftdiport.inf";
        private const string CalvolorUsbStandard = "ftdibus.inf";
        private const string CalvolorUsbLegacy = "ftdibus_legacy.inf";
        /// <summary>
        /// The same parser instance is handed to PnPutil and used again to turn its driver list
        /// into an CalvolorReport.
        /// </summary>
        private readonly CalvolorPnPutilParser parser;
        private readonly PnPutil pnputil;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CalvolorManager()
        {
            this.parser = new CalvolorPnPutilParser();
            this.pnputil = new PnPutil(this.parser);
        }

        /// <summary>
        /// Create a <seealso cref="CalvolorReport" /> starting from the Windows CALVOLOR installed drivers.
        /// </summary>
        /// <returns>
        /// The <seealso cref="CalvolorReport" />.
        /// </returns>
        public async Task<CalvolorReport> CreateReportAsync(CancellationToken cancellationToken = default)
        {
            var installedDrivers = await this.pnputil.GetInstalledDriversAsync(cancellationToken).ConfigureAwait(false);
            // Parse returns object, so a parser that produced another type would make this null
            // rather than throw.
            var report = this.parser.Parse(installedDrivers) as CalvolorReport;
            return report;
        }

        /// <summary>
        /// Install the CALVOLOR drivers.
        /// </summary>
        /// <param name="drivers">
        /// The drivers to be installed.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token that can be used to cancel the task.
        /// </param>
        /// <returns>
        /// Based on the CALVOLOR driver flags, the proper driver files are copied and installed.
        /// </returns>
        public async Task InstallDriverAsync(CalvolorDrivers drivers, CancellationToken cancellationToken = default)
        {
            // Throws FileNotFoundException before anything runs if a requested bundled inf file is
            // missing.
            var infFiles = GetDriversFullPath(drivers);
            var command = this.pnputil.CreatePnPutilCommand(OperationType.Install, infFiles);
            await CommandAsync(command, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Install the CALVOLOR drivers identified by inf file names.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token that can be used to cancel the task.
        /// </param>
        /// <param name="infNames">
        /// The file names of the inf files, e.g. ftdiusb.inf
        /// </param>
        /// <returns>
        /// Based on the CALVOLOR driver flags, the proper driver files are copied and installed.
        /// </returns>
        public Task InstallDriverAsync(CancellationToken cancellationToken = default, params string[] infNames)
        {
            // Checked here, outside the async method, so a null argument throws at the call
            // instead of inside the returned task.
            if (infNames == null)
            {
                throw new ArgumentNullException(nameof(infNames));
            }

            return InstallDriverInternalAsync(cancellationToken, infNames);
        }

        private async Task InstallDriverInternalAsync(CancellationToken cancellationToken = default, params string[] infNames)
        {
            foreach (var infName in infNames)
            {
                // With an empty folder the name is combined as given, so relative names resolve
                // against the current directory, not the Drivers folder.
                CheckFileExist(string.Empty, infName);
            }

            var command = this.pnputil.CreatePnPutilCommand(OperationType.Install, infNames);
            await CommandAsync(command, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns paths in the fixed order Com, Usb, UsbLegacy regardless of flag order; a value
        /// with no known flag gives an empty list.
        /// </summary>
        private static IEnumerable<string> GetDriversFullPath(CalvolorDrivers drivers)
        {
            var infFiles = new List<string>();

            // During the execution the contents of the Drivers folder are copied in the same folder of the calling assembly.
            var folder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Drivers", "calvolor");

            if (drivers.HasFlag(CalvolorDrivers.Com))
            {
                infFiles.Add(CheckFileExist(folder, CalvolorCom));
            }

            if (drivers.HasFlag(CalvolorDrivers.Usb))
            {
                infFiles.Add(CheckFileExist(folder, CalvolorUsbStandard));
            }

            if (drivers.HasFlag(CalvolorDrivers.UsbLegacy))
            {
                infFiles.Add(CheckFileExist(folder, CalvolorUsbLegacy));
            }

            return infFiles;
        }

        /// <summary>
        /// Returns the combined path when the file exists; otherwise throws with that path as the
        /// message.
        /// </summary>
        private static string CheckFileExist(string folder, string fileName)
        {
            var infPath = Path.Combine(folder, fileName);
            if (File.Exists(infPath))
            {
                return infPath;
            }

            throw new FileNotFoundException(infPath);
        }

        /// <summary>
        /// Uninstall the CALVOLOR drivers.
        /// </summary>
        /// <param name="drivers">
        /// The drivers to be uninstalled.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token that can be used to cancel the task.
        /// </param>
        public async Task UninstallDriverAsync(CalvolorDrivers drivers, CancellationToken cancellationToken = default)
        {
            // Get the driver file names as installed in Windows, i.e. oemi.inf files.
            var calvolorInfNames = await GetOemNamesAsync(drivers, cancellationToken).ConfigureAwait(false);

            // Uninstall the drivers.
            if (!calvolorInfNames.Any())
            {
                return;
            }

            await UninstallDriverInternalAsync(cancellationToken, calvolorInfNames.ToArray()).ConfigureAwait(false);
        }

        /// <summary>
        /// Uninstall the CALVOLOR drivers identified by inf file names.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token that can be used to cancel the task.
        /// </param>
        /// <param name="infNames">
        /// The file names of the inf files, e.g. ftdiusb.inf
        /// </param>
        public Task UninstallDriverAsync(CancellationToken cancellationToken = default, params string[] infNames)
        {
            // Checked outside the async method so a null argument throws at the call rather than
            // through the task.
            if (infNames == null)
            {
                throw new ArgumentNullException(nameof(infNames));
            }

            return UninstallDriverInternalAsync(cancellationToken, infNames);
        }

        /// <summary>
        /// Uninstall expects the names Windows published the drivers under, such as oemNN.inf, not
        /// the original inf file names.
        /// </summary>
        private async Task UninstallDriverInternalAsync(CancellationToken cancellationToken = default, params string[] infNames)
        {
            var command = this.pnputil.CreatePnPutilCommand(OperationType.Uninstall, infNames);
            await CommandAsync(command, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the current report and collects the published inf names for each requested flag;
        /// if nothing matching is installed the list is empty.
        /// </summary>
        private async Task<IEnumerable<string>> GetOemNamesAsync(CalvolorDrivers drivers, CancellationToken cancellationToken)
        {
            var calvolorReport = await CreateReportAsync(cancellationToken).ConfigureAwait(false);

            var calvolorInfNames = new List<string>();
            // The installed check guards against a null array from GetCalvolorComDrivers when no com
            // drivers were set.
            if (drivers.HasFlag(CalvolorDrivers.Com) && calvolorReport.IsCalvolorComDriverInstalled)
            {
                foreach (var driverInfo in calvolorReport.GetCalvolorComDrivers())
                {
                    calvolorInfNames.Add(driverInfo.PublishedInfName);
                }
            }

            if (drivers.HasFlag(CalvolorDrivers.Usb) && calvolorReport.IsCalvolorUsbDriverInstalled)
            {
                foreach (var driverInfo in calvolorReport.GetCalvolorUsbDrivers())
                {
                    calvolorInfNames.Add(driverInfo.PublishedInfName);
                }
            }

            // Only one legacy driver is tracked, so at most one name is added for UsbLegacy.
            if (drivers.HasFlag(CalvolorDrivers.UsbLegacy) && calvolorReport.LegacyUsbDriver != null)
            {
                calvolorInfNames.Add(calvolorReport.LegacyUsbDriver.PublishedInfName);
            }

            return calvolorInfNames;
        }

        /// <summary>
        /// Get the Calvolor drivers installed in the system
        /// </summary>
        /// <returns>
        /// The list of installed drivers.
        /// </returns>
        public async Task<IEnumerable<DriverInfo>> GetInstalledDriversAsync()
        {
            return await this.pnputil.GetInstalledDriversAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// UseShellExecute must be true for the runas verb to request elevation; the command
        /// argument is passed straight to cmd.exe.
        /// </summary>
        private static async Task CommandAsync(string commandArgument, CancellationToken cancellationToken)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                FileName = @"cmd.exe",
                Arguments = commandArgument,
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Minimized,

                // Admin permissions.
                Verb = "runas"
            };

            // Process.Start can return null or throw if the elevation prompt is declined; the exit
            // code is never checked, so a failing command still completes the task.
            using (var process = Process.Start(startInfo))
            {
                // Cancelling stops the wait only; the elevated process keeps running.
                await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
