namespace Syvilin.Bat.Common.Sample.Base
{
    /// <summary>
    /// A single measured value at a point in time.
    /// </summary>
    public class TimeStampedSample : TimeSample
    {
        public double Value { get; set; }
    }
}
