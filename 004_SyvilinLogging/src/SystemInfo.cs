/*
 * Reads OS and culture details fresh on every access, for use by log renderers. SystemType
 * reflects the OS bitness, not the process's.
 */
namespace Syvilin.Logging
{
    using System;
    using System.Globalization;

    public static class SystemInfo
    {
        public static string OsVersionString => Environment.OSVersion.VersionString;

        public static Version OsVersion => Environment.OSVersion.Version;

        public static string SystemType => Environment.Is64BitOperatingSystem ? "x64" : "x86";

        /// <summary>
        /// The installed UI culture is the OS install language, while UiLanguage follows the
        /// current thread.
        /// </summary>
        public static string SystemLanguage => CultureInfo.InstalledUICulture.EnglishName;

        public static string UiLanguage => CultureInfo.CurrentUICulture.EnglishName;
    }
}
