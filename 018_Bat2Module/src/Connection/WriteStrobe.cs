/*
 * Selects the strobe edge used for writes: Fall or Rise.
 */
namespace Bat2.Module.Connection
{
    public enum WriteStrobe
    {
        Fall,
        Rise
    }
}
