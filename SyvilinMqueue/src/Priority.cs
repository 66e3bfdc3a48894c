namespace Syvilin.Mqueue
{
    /// <summary>
    /// Order in which queued items are processed: higher first, in arrival order within one priority.
    /// </summary>
    public enum Priority
    {
        Low,
        Medium,
        Normal,
        High
    }
}
