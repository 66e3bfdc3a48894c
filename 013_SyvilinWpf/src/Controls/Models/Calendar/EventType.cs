namespace Syvilin.Wpf.Controls.Models.Calendar
{
    /// <summary>
    /// The kind of a calendar event.
    /// </summary>
    public enum EventType
    {
    }
}
