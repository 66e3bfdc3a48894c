namespace Syvilin.Bat.Collector.Models
{
    /// <summary>
    /// Represent a series of properties to show loading progress.
    /// </summary>
    public interface IProgressBar
    {
        /// <summary>
        /// Gets or sets current value of progress bar.
        /// </summary>
        double Value { get; set; }
    }
}
