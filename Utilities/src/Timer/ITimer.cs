using System.Timers;

namespace Utilities.Timer
{
    /// <summary>
    /// A timer that raises Elapsed after Interval milliseconds, again and again while AutoReset is set.
    /// </summary>
    public interface ITimer
    {
        event ElapsedEventHandler Elapsed;

        double Interval { get; set; }

        bool AutoReset { get; set; }

        void Start();

        void Stop();
    }
}
