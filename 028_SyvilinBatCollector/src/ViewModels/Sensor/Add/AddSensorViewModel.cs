using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Service_References.Modbus;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Sensor.Add
{
    /// <summary>
    /// The add-sensor page: the service's connected sensors not active yet, of which the chosen one is activated
    /// at the service; the cloud's locations are asked for to place it.
    /// </summary>
    public class AddSensorViewModel : ObservableObject
    {
        private readonly IModbusCommands modbusCommands;
        private readonly ISensorsWatcher sensors;
        private readonly Dictionary<string, string> uidMappings;
        private SensorViewModel selectedSensor;

        public AddSensorViewModel(IWebApiCommands apiCommands, IModbusCommands modbusCommands, ISensorsWatcher sensors,
            Dictionary<string, string> uidMappings)
        {
            this.modbusCommands = modbusCommands;
            this.sensors = sensors;
            this.uidMappings = uidMappings;
            apiCommands.LocationsRead += (sender, locations) => Locations = locations.ToList();
            apiCommands.GetLocationsRequest();
        }

        public IEnumerable<SensorViewModel> AvailableSensors => sensors.ConnectedSensors.Where(s => s.State != SensorState.Active).ToList();

        public SensorViewModel SelectedSensor
        {
            get => selectedSensor;
            set => SetProperty(ref selectedSensor, value);
        }

        private List<global::Bat.Api.Models.Location> locations = new List<global::Bat.Api.Models.Location>();

        public List<global::Bat.Api.Models.Location> Locations
        {
            get => locations;
            private set => SetProperty(ref locations, value);
        }

        /// <summary>
        /// Activates the chosen sensor at its source, named as the uid mapping names it.
        /// </summary>
        public bool Add()
        {
            var sensor = SelectedSensor;
            var source = sensors.Sources.FirstOrDefault(s => sensor?.Uid?.StartsWith(s.Address + "-") == true);
            if (sensor == null || source == null)
                return false;
            if (uidMappings.TryGetValue(sensor.Uid, out var name))
                sensor.Name = name;
            return modbusCommands.ActivateDeviceCommand()(source.Address, new[] { sensor.Uid });
        }
    }
}
