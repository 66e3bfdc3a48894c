using System;
using System.Globalization;
using Syvilin.HardwareId;

namespace Settings.Core
{
    /// <summary>
    /// This PC as the collector reports it (heartbeat, feedback names).
    /// </summary>
    public class SystemInfo
    {
        /// <summary>
        /// Defaults are read once, when the object is created; a deserialized value replaces them.
        /// </summary>
        public string WindowsProductName { get; set; } = Environment.OSVersion.VersionString;

        public string WindowsVersionNumber { get; set; } = Environment.OSVersion.Version.ToString();

        public string SystemType { get; set; } = Environment.Is64BitOperatingSystem ? "x64" : "x86";

        public string SystemLanguage { get; set; } = CultureInfo.InstalledUICulture.EnglishName;

        public string UiLanguage { get; set; } = CultureInfo.CurrentUICulture.EnglishName;

        public Guid TerminalId { get; set; } = HwId.SystemId;

        /// <summary>
        /// Under the Windows service this is the service's account, not the desktop user's.
        /// </summary>
        public string LoggedUserName { get; set; } = Environment.UserName;
    }
}
