using Common.Drivers.Installer.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Drivers.Installer
{
    /// <summary>
    /// Intallation operation types.
    /// </summary>
    public enum OperationType
    {
        Install,
        Uninstall,
    };

    /// <summary>
    /// Provides methods to execute pnputil.exe, list installed drivers, and uses the provided <see cref="CommonPnPutilParser"/> to parse their output.
    /// </summary>
    public class PnPutil
    {
        /// <summary>
        /// Launched through cmd.exe, so the file is resolved by the path built in FullName.
        /// </summary>
        private const string PnPutilName = "PnPutil.exe";
        private readonly CommonPnPutilParser parser;

        /// <summary>
        /// Command process timeout in milliseconds. Set to 2 minutes for larger installs especially with AV.
        /// </summary>
        public const int CommandTimeout = 120000;

        /// <summary>
        /// Full pnputil.exe executable path-name
        /// </summary>
        private string fullName = string.Empty;

        /// <summary>
        /// Provides an instance of the <see cref="PnPutil"/> class.
        /// </summary>
        /// <param name="parser">Common parser to be used to parse the installed drivers' inforation.</param>
        public PnPutil(CommonPnPutilParser parser)
        {
            // A parser is required because listing drivers always delegates to it.
            this.parser = parser ?? throw new ArgumentNullException(nameof(parser));
        }

        /// <summary>
        /// Gets the system specific pnutil.exe path location to execute.
        /// </summary>
        public string FullName
        {
            get
            {
                // The result is cached after the first call, including the sysnative fallback,
                // even if that path does not exist.
                if (!string.IsNullOrEmpty(fullName))
                {
                    return fullName;
                }

                fullName = Path.Combine(Environment.SystemDirectory, PnPutilName);
                if (File.Exists(fullName))
                {
                    return fullName;
                }

                // A 32-bit process on 64-bit Windows is redirected away from the real System32,
                // and sysnative is the alias that reaches the native tool; on 32-bit Windows the
                // missing System32 path is returned as is.
                if (Environment.Is64BitOperatingSystem)
                {
                    fullName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "sysnative", PnPutilName);
                }

                return fullName;
            }
        }

        /// <summary>
        /// Creates a new pnputil.exe command for the specified operations.
        /// </summary>
        /// <param name="type">Installation operation type.</param>
        /// <param name="infNames">Collection of installation driver information file names.</param>
        /// <returns>Command line arguments string.</returns>
        public string CreatePnPutilCommand(OperationType type, IEnumerable<string> infNames)
        {
            if (infNames is null || !infNames.Any())
            {
                throw new ArgumentException(Properties.Resources.MissingDriverName, nameof(infNames));
            }

            // Quotes are refused because each name is wrapped in quotes inside a cmd.exe line; a
            // quote would end the argument early.
            if (infNames.Any(name => name != null && name.IndexOf('"') >= 0))
            {
                throw new ArgumentException("Driver name contains invalid characters.", nameof(infNames));
            }

            var pnputil = FullName;
            if (type == OperationType.Install)
            {
                // The result is meant as cmd.exe arguments: "/c" runs the chain, and "&" runs each
                // later pnputil call whether or not the previous one succeeded.
                StringBuilder builder = new($"/c {pnputil} -i -a \"{infNames.ElementAt(0)}\"");
                for (int i = 1; i < infNames.Count(); i++)
                {
                    builder.Append($"& {pnputil} -i -a \"{infNames.ElementAt(i)}\"");
                }

                return builder.ToString();
            }

            // Every type other than Install removes; -f forces deletion even while a device still
            // uses the package.
            StringBuilder builder2 = new($"/c {pnputil} -d \"{infNames.ElementAt(0)}\" -f");
            for (int i = 1; i < infNames.Count(); i++)
            {
                builder2.Append($"& {pnputil} -d \"{infNames.ElementAt(i)}\" -f");
            }

            return builder2.ToString();
        }

        /// <summary>
        /// Gets the installed drivers information.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Collection of <see cref="DriverInfo"/> instances.</returns>
        public async Task<IEnumerable<DriverInfo>> GetInstalledDriversAsync(CancellationToken cancellationToken = default)
        {
            string data = await EnumerateDriversOutputAsync(cancellationToken).ConfigureAwait(false);

            // Null, not an empty list, is returned when the tool printed nothing.
            return string.IsNullOrEmpty(data) ? null : parser.Parse(data);
        }

        /// <summary>
        /// Execute pnputil.exe to grab the currently installed drivers and returns its output.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task instance.</returns>
        private async Task<string> EnumerateDriversOutputAsync(CancellationToken cancellationToken)
        {
            // Output is redirected, so the shell is not used and the window style has no visible
            // effect.
            ProcessStartInfo procInfo = new()
            {
                FileName = "cmd.exe",
                Arguments = "/c " + FullName + " -e",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WindowStyle = ProcessWindowStyle.Minimized
            };

            var output = new StringBuilder();
            var err = new StringBuilder();
            using (Process process = Process.Start(procInfo))
            {
                // Handlers are attached before reading starts so no line is missed; a null Data at
                // stream end adds an empty line.
                process.OutputDataReceived += (s, ea) =>
                {
                    output.AppendLine(ea.Data);
                };
                process.ErrorDataReceived += (s, ea) =>
                {
                    err.AppendLine(ea.Data);
                };

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);

                string error = err.ToString();
                // Any text on standard error counts as failure, even if the exit code was zero.
                if (!string.IsNullOrWhiteSpace(error))
                {
                    throw new InvalidOperationException($"Process ends with error output: {error}");
                }

                return output.ToString();
            }
        }
    }
}
