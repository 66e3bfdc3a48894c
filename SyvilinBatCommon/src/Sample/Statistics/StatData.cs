namespace Syvilin.Bat.Common.Sample.Statistics
{
    /// <summary>
    /// A day's statistics with the gain against the previous day.
    /// </summary>
    public class StatData : Statistics
    {
        public float Gain { get; set; }
    }
}
