/*
 * Event data carrying one settable Progress value as a double.
 */
namespace Bat2.Module.Connection
{
    public class ProgressChangedEventArgs : System.EventArgs
    {
        public double Progress { get; set; }
    }
}
