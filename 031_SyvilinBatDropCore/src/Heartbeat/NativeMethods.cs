using System.Runtime.InteropServices;

namespace Syvilin.Bat.Drop.Core.Heartbeat;

/// <summary>
/// Returns the raw HRESULT as uint, which matches HResultValue's underlying type for the cast.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    ///     Native implementation of RegisterApplicationRestart method.
    /// </summary>
    /// <returns>
    ///     HRESULT.
    /// </returns>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    internal static extern uint RegisterApplicationRestart
        (
            [MarshalAs(UnmanagedType.LPWStr)] string pwzCommandLine,
            RestartOptions dwFlags);
}
