using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NLog;
using Syvilin.Wpf.Helpers;

namespace Syvilin.Bat.Collector.Notification
{
    /// <summary>
    /// Short messages the main window shows for a few seconds (toasts).
    /// </summary>
    public static class ToastNotifier
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// How long each message stays in Messages before it is taken out again.
        /// </summary>
        private static readonly TimeSpan shown = TimeSpan.FromSeconds(5);

        public static ObservableCollection<string> Messages { get; } = new ObservableCollection<string>();

        public static void ShowError(string message)
        {
            logger.Error(message);
            OnUi(() => Messages.Add(message));
            // Remove takes out one equal string, so a message shown twice loses one copy after
            // each five-second delay.
            Task.Delay(shown).ContinueWith(t => OnUi(() => Messages.Remove(message)));
        }

        private static void OnUi(Action action)
        {
            var dispatcher = DispatcherHelper.UIDispatcher;
            // Off the UI thread the change is queued to the dispatcher; with no dispatcher set, it
            // runs on the calling thread.
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(action);
                return;
            }

            lock (Messages)
                action();
        }
    }
}
