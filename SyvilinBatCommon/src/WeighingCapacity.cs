namespace Syvilin.Bat.Common
{
    /// <summary>
    /// Weighing range a scale is set to. Stored as a byte; 0 (Low) is the value for configurations
    /// saved before the capacity existed.
    /// </summary>
    public enum WeighingCapacity
    {
        Low,
        High,
        Third,

        HIGH = High
    }
}
