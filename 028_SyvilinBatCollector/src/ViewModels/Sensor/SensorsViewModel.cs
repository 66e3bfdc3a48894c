using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ReactiveUI;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Repository.Sensor;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// The sensors page: the sensors of the repository through the filter; selecting one shows its detail page.
    /// Watches the sensors through the devices the service reports.
    /// </summary>
    public class SensorsViewModel : PageViewModel, ISensorsWatcher
    {
        private readonly Action showDetailAction;
        private readonly ISensorsWatcher devices;
        private SensorViewModel selectedSensor;

        public SensorsViewModel(PageModel model, ISensorDataRepository repository, Action showDetailAction,
            SensorFilterViewModel filterVm, ISensorsWatcher devices)
            : base(model)
        {
            this.showDetailAction = showDetailAction;
            this.devices = devices;
            Sensors = repository.GetSensors();
            Filter = filterVm;

            // Forwarded with this page as the sender, so subscribers see the page rather than the
            // inner watcher.
            devices.SensorsStateChanged += (sender, e) => SensorsStateChanged?.Invoke(this, e);
            // Any change of the filter recomputes the shown list.
            filterVm.PropertyChanged += (sender, e) => this.RaisePropertyChanged(nameof(FilteredSensors));
            // Only an observable repository collection refreshes the list when sensors are added
            // or removed.
            if (Sensors is INotifyCollectionChanged collection)
                collection.CollectionChanged += (sender, e) => this.RaisePropertyChanged(nameof(FilteredSensors));
        }

        public IEnumerable<SensorViewModel> Sensors { get; }

        /// <summary>
        /// A new list on every read, a snapshot of the sensors that match at that moment.
        /// </summary>
        public IEnumerable<SensorViewModel> FilteredSensors => Sensors.Where(Filter.Matches).ToList();

        public SensorFilterViewModel Filter { get; }

        /// <summary>
        /// The bar menu shown on the home page as the sensors' overview.
        /// </summary>
        public SensorsBarMenuViewModel Overview { get; set; }

        public SensorViewModel SelectedSensor
        {
            get => selectedSensor;
            set
            {
                // Saved on every change away from a sensor, including clearing, so
                // PreviousSelectedSensor holds the last sensor selected.
                if (selectedSensor != null)
                    PreviousSelectedSensor = selectedSensor;
                SetProperty(ref selectedSensor, value);
                // Clearing the selection does not navigate. Any non-null value opens the detail
                // page, even when it is the current sensor.
                if (value != null)
                    showDetailAction?.Invoke();
            }
        }

        public SensorViewModel PreviousSelectedSensor { get; private set; }

        /// <summary>
        /// These members pass straight through to the devices' watcher.
        /// </summary>
        public ObservableCollection<SourceDevice> Sources => devices.Sources;

        public ObservableCollection<SensorViewModel> ConnectedSensors => devices.ConnectedSensors;

        public IEnumerable<SensorViewModel> ActivatedSensors => devices.ActivatedSensors;

        public event EventHandler<bool> SensorsStateChanged;
    }
}
