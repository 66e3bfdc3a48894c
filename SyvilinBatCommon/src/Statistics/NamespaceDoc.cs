namespace Syvilin.Bat.Common.Statistics
{
    /// <summary>
    /// Statistics namespace of the common library. It holds no public types yet; callers import
    /// it, so this documentation type keeps the namespace present in the assembly.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
