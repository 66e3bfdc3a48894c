using System.Timers;

namespace Utilities.Timer
{
    /// <summary>
    /// <see cref="ITimer"/> on a System.Timers.Timer (Elapsed is raised on a pool thread).
    /// </summary>
    public sealed class TimerAdapter : ITimer
    {
        private readonly System.Timers.Timer timer = new System.Timers.Timer();

        /// <summary>
        /// A new timer on each call, so each consumer keeps its own Interval and handlers.
        /// </summary>
        public static ITimer Factory() => new TimerAdapter();

        public event ElapsedEventHandler Elapsed
        {
            add => timer.Elapsed += value;
            remove => timer.Elapsed -= value;
        }

        public double Interval
        {
            get => timer.Interval;
            // System.Timers.Timer throws ArgumentException for zero or less; on a running timer
            // the count restarts from the new value.
            set => timer.Interval = value;
        }

        public bool AutoReset
        {
            get => timer.AutoReset;
            set => timer.AutoReset = value;
        }

        public void Start() => timer.Start();

        public void Stop() => timer.Stop();
    }
}
