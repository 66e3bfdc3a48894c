using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Utilities
{
    public static class SystemInfoHelper
    {
        private const string OsReleaseFile = "/etc/os-release";

        /// <summary>
        /// The product name of the operating system: Windows' ProductName from the registry, or
        /// PRETTY_NAME from /etc/os-release, else the runtime's OS version string.
        /// </summary>
        public static string GetOperationSystemDetail()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    return key?.GetValue("ProductName") as string ?? Environment.OSVersion.VersionString;
                }
            }

            var prettyName = File.Exists(OsReleaseFile)
                ? File.ReadAllLines(OsReleaseFile).FirstOrDefault(l => l.StartsWith("PRETTY_NAME=", StringComparison.Ordinal))
                : null;
            return prettyName?.Substring("PRETTY_NAME=".Length).Trim('"') ?? Environment.OSVersion.VersionString;
        }
    }
}
