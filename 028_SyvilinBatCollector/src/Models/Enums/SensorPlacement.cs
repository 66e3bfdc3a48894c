namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent set of all supported sensor placements in space.
    /// </summary>
    public enum SensorPlacement
    {
        /// <summary>
        /// Placed inside the enclosed space.
        /// </summary>
        In,

        /// <summary>
        /// Placed outside the enclosed space.
        /// </summary>
        Out
    }
}
