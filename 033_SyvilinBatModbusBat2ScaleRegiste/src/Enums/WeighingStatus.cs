namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums
{
    /// <summary>
    /// Weighing status of the Bat2Scale system
    /// </summary>
    public enum WeighingStatus
    {
        /// <summary>
        /// Weighing has stopped
        /// </summary>
        STOPPED,

        /// <summary>
        /// Weighing is in a waiting state prior to starting
        /// </summary>
        WAITING,

        /// <summary>
        /// Weighing has started and is currently going on
        /// </summary>
        STARTED,

        /// <summary>
        /// Weighing has been paused
        /// </summary>
        PAUSED,
    }
}
