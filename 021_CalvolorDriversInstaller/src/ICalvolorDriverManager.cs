using System.Threading;
using System.Threading.Tasks;

using Calvolor.Drivers.Installer.Models;

namespace Calvolor.Drivers.Installer
{
    /// <summary>
    /// Report, install and uninstall operations on CALVOLOR drivers; the flag-based methods may take a
    /// combination of CalvolorDrivers values.
    /// </summary>
    public interface ICalvolorDriverManager
    {
        /// <summary>
        /// Create a <seealso cref="CalvolorReport" /> starting from the Windows CALVOLOR installed drivers.
        /// </summary>
        /// <returns>
        /// The <seealso cref="CalvolorReport" />.
        /// </returns>
        Task<CalvolorReport> CreateReportAsync(CancellationToken cancellationToken = default);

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
        Task InstallDriverAsync(CalvolorDrivers drivers, CancellationToken cancellationToken = default);

        /// <summary>
        /// Uninstall the CALVOLOR drivers.
        /// </summary>
        /// <param name="drivers">
        /// The drivers to be uninstalled.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token that can be used to cancel the task.
        /// </param>
        Task UninstallDriverAsync(CalvolorDrivers drivers, CancellationToken cancellationToken = default);
    }
}
