/*
 * Selects the strobe edge used for reads: Fall or Rise.
 */
namespace Bat2.Module.Connection
{
    public enum ReadStrobe
    {
        Fall,
        Rise
    }
}
