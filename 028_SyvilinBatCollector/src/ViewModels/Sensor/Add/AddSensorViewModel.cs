using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Communication.Contract.Wcf.DataContracts.Device;
using Syvilin.Bat.Collector.Models;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Service_References.Modbus;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Sensor.Add
{
    /// <summary>
    /// The add-sensor page: a scan of a gateway for scales at the addresses given, the service's connected sensors
    /// not active yet, of which the chosen one is activated at the service and added to the cloud at the chosen
    /// location.
    /// </summary>
    public class AddSensorViewModel : ObservableObject, IProgressBar
    {
        private readonly IWebApiCommands apiCommands;
        private readonly IModbusCommands modbusCommands;
        private readonly ISensorsWatcher sensors;
        private readonly Dictionary<string, string> uidMappings;
        private SensorViewModel selectedSensor;
        private global::Bat.Api.Models.Location selectedLocation;
        private string gateway;
        private string addresses;
        private double value;
        private string scanError;
        private byte[] scanned = new byte[0];
        private ICommand scanCommand;

        public AddSensorViewModel(IWebApiCommands apiCommands, IModbusCommands modbusCommands, ISensorsWatcher sensors,
            Dictionary<string, string> uidMappings)
        {
            this.apiCommands = apiCommands;
            this.modbusCommands = modbusCommands;
            this.sensors = sensors;
            this.uidMappings = uidMappings;
            gateway = sensors.Sources.FirstOrDefault()?.Address;
            apiCommands.LocationsRead += (sender, locations) => Locations = locations.ToList();
            apiCommands.GetLocationsRequest();
            modbusCommands.ScanProgress += (sender, percent) => Scanned(percent);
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

        public global::Bat.Api.Models.Location SelectedLocation
        {
            get => selectedLocation;
            set => SetProperty(ref selectedLocation, value);
        }

        /// <summary>
        /// The gateway ("host:port") to scan, at first the first one the service has.
        /// </summary>
        public string Gateway
        {
            get => gateway;
            set => SetProperty(ref gateway, value);
        }

        /// <summary>
        /// The Modbus addresses to scan, separated by commas or spaces.
        /// </summary>
        public string Addresses
        {
            get => addresses;
            set => SetProperty(ref addresses, value);
        }

        /// <summary>
        /// The scan's progress (0-100).
        /// </summary>
        public double Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        public string ScanError
        {
            get => scanError;
            private set => SetProperty(ref scanError, value);
        }

        public ICommand ScanCommand => scanCommand ?? (scanCommand = new RelayCommand(() => Scan()));

        /// <summary>
        /// Asks the service to look for scales at the addresses on the gateway (added to the service's gateways when
        /// it is new to it).
        /// </summary>
        public bool Scan()
        {
            ScanError = null;
            var parsed = (Addresses ?? string.Empty).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => byte.TryParse(a, out var address) && address > 0 ? address : (byte)0).ToArray();
            if (string.IsNullOrEmpty(Gateway) || parsed.Length == 0 || parsed.Contains((byte)0))
            {
                ScanError = "Give the gateway (host:port) and the scales' addresses (1-255).";
                return false;
            }

            scanned = parsed;
            Value = 0;
            if ((sensors.Sources.All(s => s.Address != Gateway) && !modbusCommands.AddSourceCommand()(Gateway))
                || !modbusCommands.ScanComPortCommand()(new[] { Gateway }, parsed))
            {
                ScanError = "The scan was not sent to the service.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// At the end of the scan, the addresses where no scale connected are told.
        /// </summary>
        private void Scanned(double percent)
        {
            if (percent >= 100)
            {
                var missing = scanned.Where(a => sensors.ConnectedSensors.All(s => s.Uid != $"{Gateway}-{a}")).ToList();
                ScanError = missing.Count == 0 ? null : $"No scale found at {string.Join(", ", missing)} of {Gateway}.";
                RefreshPropertyChanged(nameof(AvailableSensors));
            }

            Value = percent;
        }

        /// <summary>
        /// Activates the chosen sensor at its source, named as the uid mapping names it, and adds it to the cloud at
        /// the chosen location.
        /// </summary>
        public bool Add()
        {
            var sensor = SelectedSensor;
            var source = sensors.Sources.FirstOrDefault(s => sensor?.Uid?.StartsWith(s.Address + "-") == true);
            if (sensor == null || source == null)
                return false;
            if (uidMappings.TryGetValue(sensor.Uid, out var name))
                sensor.Name = name;
            return modbusCommands.ActivateDeviceCommand()(source.Address, new[] { sensor.Uid })
                && apiCommands.SyncDevice(new DeviceNotification { Uid = sensor.Uid, Name = sensor.Name, LocationId = SelectedLocation?.Id, Action = DeviceAction.Add });
        }
    }
}
