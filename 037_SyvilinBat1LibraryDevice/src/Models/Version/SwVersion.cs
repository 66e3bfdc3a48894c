/*
 * Exposes the version of the assembly holding this code as four static numbers, where SubMinor
 * takes Build and Build takes Revision, and formats them as dotted text.
 */
using System.Reflection;

namespace Syvilin.Bat1.Library.Device.Models.Version
{
    public static class SwVersion
    {
        static readonly System.Version version = Assembly.GetExecutingAssembly().GetName().Version;

        public static readonly int Major = version.Major;
        public static readonly int Minor = version.Minor;
        public static readonly int SubMinor = version.Build;
        public static readonly int Build = version.Revision;

        public static string ToString() => $"{Major}.{Minor}.{SubMinor}.{Build}";
    }
}
