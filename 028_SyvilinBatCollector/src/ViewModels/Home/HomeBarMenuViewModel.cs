using System.Linq;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Home
{
    /// <summary>
    /// The home page's bar menu: whether the cloud is connected and whether any sensor is.
    /// </summary>
    public class HomeBarMenuViewModel : ObservableObject
    {
        private bool isCloudConnected;
        private bool isAnySensorConnected;

        public HomeBarMenuViewModel(IConnectionWatcher connectionWatcher, ISensorsWatcher sensorWatcher)
        {
            // The sensors are read once here and then follow the watcher's changes; the cloud
            // state starts false until its first change.
            isAnySensorConnected = sensorWatcher.ConnectedSensors.Any();
            connectionWatcher.CloudConnectionChanged += (sender, connected) => IsCloudConnected = connected;
            sensorWatcher.SensorsStateChanged += (sender, connected) => IsAnySensorConnected = connected;
        }

        public bool IsCloudConnected
        {
            get => isCloudConnected;
            private set => SetProperty(ref isCloudConnected, value);
        }

        public bool IsAnySensorConnected
        {
            get => isAnySensorConnected;
            private set => SetProperty(ref isAnySensorConnected, value);
        }
    }
}
