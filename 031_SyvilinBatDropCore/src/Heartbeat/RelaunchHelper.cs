namespace Syvilin.Bat.Drop.Core.Heartbeat;

/// <summary>
///     Handles adding restart command to executable process.
/// </summary>
public static class RelaunchHelper
{
    /// <summary>
    ///     Adds restart command to executable process.
    /// </summary>
    /// <returns>
    ///     HRESULT result.
    /// </returns>
    public static HResultValue RegisterApplicationRestart(RestartOptions flags)
    {
        // A code not listed in HResultValue still casts, giving an unnamed enum value, so callers
        // should not rely on matching a named member.
        return (HResultValue) NativeMethods.RegisterApplicationRestart(null, flags); // Path to exec is determinated automaticaly.
    }
}
