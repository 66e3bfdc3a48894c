using System;

namespace Syvilin.Wpf.Mvvm.Annotations
{
    /// <summary>
    /// How a symbol marked UsedImplicitly is used.
    /// </summary>
    [Flags]
    public enum ImplicitUseKinds
    {
        Default = 0
    }

    /// <summary>
    /// Which parts of a symbol marked UsedImplicitly are used.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargets
    {
        Default = 0
    }
}
