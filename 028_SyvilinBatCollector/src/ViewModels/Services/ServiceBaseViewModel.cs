/*
 * Base view model for a background service. It holds the service name and a running flag, and it
 * logs each change of that flag.
 */
using NLog;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Services
{
    public abstract class ServiceBaseViewModel : ObservableObject, IServiceBaseViewModel
    {
        #region Fields

        private bool isRunning;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        protected ServiceBaseViewModel(string serviceName)
        {
            ServiceName = serviceName;
        }

        #endregion

        #region Properties

        public string ServiceName { get; }

        public bool IsRunning
        {
            get => isRunning;

            set
            {
                // Logs only when SetProperty reports a change, so setting the same value twice
                // writes a single entry. A stop is logged at warning level and a start at info
                // level.
                if (SetProperty(ref isRunning, value))
                {
                    LogIsRunningChanged();
                }
            }
        }

        #endregion

        #region Private Methods

        private void LogIsRunningChanged()
        {
            string message = $"{ServiceName} was STOPPED";
            LogLevel level = LogLevel.Warn;

            if (isRunning)
            {
                message = $"{ServiceName} is running";
                level = LogLevel.Info;
            }

            logger.Log(level, message);
        }
        #endregion
    }
}
