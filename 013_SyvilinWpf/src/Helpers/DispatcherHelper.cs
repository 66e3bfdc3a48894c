using System.Windows.Threading;

namespace Syvilin.Wpf.Helpers
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// The UI thread's dispatcher, set by Initialize.
        /// </summary>
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Call on the UI thread at start-up.
        /// </summary>
        public static void Initialize()
        {
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }
    }
}
