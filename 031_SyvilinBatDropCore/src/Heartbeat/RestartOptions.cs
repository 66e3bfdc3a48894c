using System;

namespace Syvilin.Bat.Drop.Core.Heartbeat;

/// <summary>
///     Flags for use with <see cref="RelaunchHelper.RegisterApplicationRestart" />.
/// </summary>
[Flags]
public enum RestartOptions
{
    /// <summary>
    ///     Default configuration.
    /// </summary>
    None = 0,

    /// <summary>
    ///     Do not restart the process to recover from a termination.
    /// </summary>
    RestartNoCrash = 0x01,  // RESTART_NO_CRASH

        /// <summary>
        ///     Do not restart the process to recover from a hang detection condition.
        /// </summary>
        RestartNoHang = 0x02,   // RESTART_NO_HANG

        /// <summary>
        ///     Do not restart the process to continue installing an update.
        /// </summary>
        RestartNoPatch = 0x04,  //RESTART_NO_PATCH

        /// <summary>
        ///     Do not restart the process if it is terminated by the system.
        /// </summary>
        RestartNoReboot = 0x08, //RESTART_NO_REBOOT
}
