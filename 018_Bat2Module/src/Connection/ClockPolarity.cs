/*
 * Two-level clock polarity setting for the connection layer: Low or High.
 */
namespace Bat2.Module.Connection
{
    public enum ClockPolarity
    {
        Low,
        High
    }
}
