/*
 * Exposes the machine details used to name diagnostic uploads. TerminalId is read once when the
 * type initialises and then cached. The other properties query SystemInfo on every read.
 */
using System;
using Syvilin.HardwareId;
using Syvilin.Logging;

namespace Syvilin.Bat.Drop.Core.Diagnostics;

public static class SystemInfoExtended
{
    public static Guid TerminalId { get; } = HwId.SystemId;

    public static Version WindowsVersionNumber => SystemInfo.OsVersion;
    public static string WindowsProductName => SystemInfo.OsVersionString;
    public static string SystemType => SystemInfo.SystemType;
    public static string SystemLanguage => SystemInfo.SystemLanguage;
    public static string UiLanguage => SystemInfo.UiLanguage;
}
