namespace Syvilin.Bat.Collector.Models.Enums
{
    /// <summary>
    /// Represent an enumeration for representing feedback type.
    /// </summary>
    public enum FeedbackType
    {
        /// <summary>
        /// Neutral feedback.
        /// </summary>
        Neutral,

        /// <summary>
        /// Positive feedback.
        /// </summary>
        Positive,

        /// <summary>
        /// Negative feedback.
        /// </summary>
        Negative
    }
}
