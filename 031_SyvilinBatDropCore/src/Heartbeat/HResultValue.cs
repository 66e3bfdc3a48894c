namespace Syvilin.Bat.Drop.Core.Heartbeat;

/// <summary>
///     Values returned by calls to <see cref="RelaunchHelper.RegisterApplicationRestart" />.
/// </summary>
public enum HResultValue : uint
{
    /// <summary>
    ///     Success.
    /// </summary>
    Ok = 0x00000000,

    /// <summary>
    ///     Not implemented.
    /// </summary>
    NotImpl = 0x80004001,

    /// <summary>
    ///     No such interface supported.
    /// </summary>
    NoInterface = 0x80004002,

    /// <summary>
    ///     Invalid pointer.
    /// </summary>
    InvalidPointer = 0x80004003,

    /// <summary>
    ///     Operation aborted.
    /// </summary>
    Abort = 0x80004004,

    /// <summary>
    ///     Unspecified error.
    /// </summary>
    Fail = 0x80004005,

    /// <summary>
    ///     Catastrophic failure.
    /// </summary>
    Unexpected = 0x8000FFFF,

    /// <summary>
    ///     General access denied error.
    /// </summary>
    AccessDenied = 0x80070005,

    /// <summary>
    ///     Invalid handle.
    /// </summary>
    Handle = 0x80070006,

    /// <summary>
    ///     Insufficient memory to complete command.
    /// </summary>
    OutOfMemory = 0x8007000E,

    /// <summary>
    ///     One or more arguments are not valid.
    /// </summary>
    InvalidArg = 0x80070057,
}
