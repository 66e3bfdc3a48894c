/*
 * Keeps the GUI's view of devices in step with the hardware service's callbacks, and also acts as
 * the sensor repository and sensors watcher. Every callback that changes state, and every
 * repository write, goes through OnUi. OnUi hands the work to the UI dispatcher when called from
 * another thread, and otherwise runs it under a lock. Sources are found by address and sensors by
 * uid. A callback naming an unknown one creates it, so devices appear on first mention.
 * ConnectedSensors holds sensors that are also in the private list, and SensorsStateChanged tells
 * whether any of them is still connected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Communication.Connectivity;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Repository.Sensor;
using Syvilin.Bat.Collector.ViewModels.Sensor;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Common.Units.Conversion;
using System.Windows.Threading;
using Syvilin.Wpf.Helpers;
using StatData = Syvilin.Bat.Common.Sample.Statistics.StatData;
using DeviceType = Syvilin.Bat.Common.DeviceType;

namespace Syvilin.Bat.Collector.Service_References
{
    /// <summary>
    /// Receives a device's configuration, name and version, keyed by its DeviceIdentification.
    /// </summary>
    public interface IHardwareDeviceConfiguration
    {
        void Configuration(Syvilin.Bat.Collector.Models.DeviceIdentification device, DeviceConfiguration configuration);
        void Name(Syvilin.Bat.Collector.Models.DeviceIdentification device, string name);
        void Version(Syvilin.Bat.Collector.Models.DeviceIdentification device, Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums.DeviceVersion version);
    }

    /// <summary>
    /// Connection, activation and sample callbacks. Devices are addressed either by source type and
    /// source, or by device type, source and id.
    /// </summary>
    public interface IHardwareDevices : IHardwareDeviceConfiguration
    {
        void ConnectDevice(SourceType sourceType, string deviceSource);

        void ConnectDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string sensorUid);

        void DisconnectDevice(SourceType sourceType, string source);

        void DisconnectDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string deviceId);

        void DisconnectDevices(SourceType sourceType);

        void ActivateDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string deviceId);

        void DeactivateDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string deviceId);

        void SampleRead(TimeSample sample);
    }

    /// <summary>
    /// The GUI's devices as the service reports them: the sources and the sensors, which are connected and active,
    /// and each sensor's samples (a day's statistics as the averages in grams). Changes run on the UI thread once
    /// <see cref="DispatcherHelper"/> knows it.
    /// </summary>
    public class DeviceWpfService : IHardwareDevices, ISensorDataRepository, ISensorsWatcher
    {
        /// <summary>
        /// Every known sensor, connected or not. ActivatedSensors and GetSensors read from this
        /// list.
        /// </summary>
        private readonly ObservableCollection<SensorViewModel> sensors = new ObservableCollection<SensorViewModel>();

        public ObservableCollection<SourceDevice> Sources { get; } = new ObservableCollection<SourceDevice>();

        public ObservableCollection<SensorViewModel> ConnectedSensors { get; } = new ObservableCollection<SensorViewModel>();

        /// <summary>
        /// Builds a new list on each get, so a returned list does not follow later state changes.
        /// </summary>
        public IEnumerable<SensorViewModel> ActivatedSensors => sensors.Where(s => s.State == SensorState.Active).ToList();

        /// <summary>
        /// True while any sensor is connected.
        /// </summary>
        public event EventHandler<bool> SensorsStateChanged;

        /// <summary>
        /// If the address is unknown, a source of the given type is created first.
        /// </summary>
        public void ConnectDevice(SourceType sourceType, string deviceSource) => OnUi(() => Source(sourceType, deviceSource).Connected = true);

        /// <summary>
        /// A scale is active only once the service says so (<see cref="ActivateDevice"/>).
        /// </summary>
        public void ConnectDevice(DeviceType deviceType, string source, string sensorUid) => OnUi(() =>
        {
            // Called for its side effect: an unknown address is added as an Ethernet source. An
            // existing source keeps its type and its connected flag.
            Source(SourceType.Ethernet, source);
            var sensor = Sensor(source, sensorUid);
            sensor.Connection = SensorConnection.Connected;
            // The Contains check stops a repeated connect from adding the sensor twice, but the
            // event still fires with true.
            if (!ConnectedSensors.Contains(sensor))
                ConnectedSensors.Add(sensor);
            SensorsStateChanged?.Invoke(this, true);
        });

        public void DisconnectDevice(SourceType sourceType, string source) => OnUi(() => Source(sourceType, source).Connected = false);

        /// <summary>
        /// Because Sensor creates unknown uids, disconnecting an unknown sensor adds it as a Modbus
        /// scale marked inactive and raises the event.
        /// </summary>
        public void DisconnectDevice(DeviceType deviceType, string source, string deviceId) => OnUi(() => Disconnect(Sensor(source, deviceId)));

        public void DisconnectDevices(SourceType sourceType) => OnUi(() =>
        {
            // Only sources of the given type are marked disconnected, but every connected sensor
            // is disconnected, whatever its source. The ToList copy is needed because Disconnect
            // removes from ConnectedSensors while the loop runs. The event fires once per sensor.
            foreach (var source in Sources.Where(s => s.Type == sourceType))
                source.Connected = false;
            foreach (var sensor in ConnectedSensors.ToList())
                Disconnect(sensor);
        });

        /// <summary>
        /// The sensor is created if its uid is unknown.
        /// </summary>
        public void ActivateDevice(DeviceType deviceType, string source, string deviceId) => OnUi(() => Sensor(source, deviceId).State = SensorState.Active);

        public void DeactivateDevice(DeviceType deviceType, string source, string deviceId) => OnUi(() => Sensor(source, deviceId).State = SensorState.Inactive);

        /// <summary>
        /// A value or a day's statistics goes to its sensor; other samples (the weighing's start) show nothing.
        /// </summary>
        public void SampleRead(TimeSample sample)
        {
            // Statistics are turned into the GUI's StatisticSample by ToShown. Any other sample
            // counts only if it is a TimeStampedSample; otherwise shown is null.
            var shown = sample is Syvilin.Bat.Common.Sample.Statistics.StatisticSample statistic ? ToShown(statistic) : sample as TimeStampedSample;
            // Ignored samples are dropped here, before any dispatch to the UI thread.
            if (shown == null || shown.SensorUid == null)
                return;
            OnUi(() =>
            {
                // The source is the text before the last dash: uid "src-7" gives source "src". A
                // uid with no dash, or with its only dash first, is used whole as the source.
                var dash = shown.SensorUid.LastIndexOf('-');
                Sensor(dash > 0 ? shown.SensorUid.Substring(0, dash) : shown.SensorUid, shown.SensorUid).AddSample(shown);
            });
        }

        /// <summary>
        /// The device configuration carries nothing the GUI shows.
        /// </summary>
        public void Configuration(Syvilin.Bat.Collector.Models.DeviceIdentification device, DeviceConfiguration configuration)
        {
        }

        /// <summary>
        /// Setting the name creates the sensor if its uid is unknown.
        /// </summary>
        public void Name(Syvilin.Bat.Collector.Models.DeviceIdentification device, string name) => OnUi(() => Sensor(device.Source, device.Uid).Name = name);

        /// <summary>
        /// The cast throws InvalidCastException when the sensor's view model is not a
        /// Bat2SensorViewModel.
        /// </summary>
        public void Version(Syvilin.Bat.Collector.Models.DeviceIdentification device, Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums.DeviceVersion version) =>
            OnUi(() => ((Bat2SensorViewModel)Sensor(device.Source, device.Uid)).Version = version);

        /// <summary>
        /// Returns the live collection, not a copy. Enumerating it while OnUi changes it throws.
        /// </summary>
        public IEnumerable<SensorViewModel> GetSensors() => sensors;

        public void AddOrUpdateSensor(SensorViewModel sensor) => OnUi(() =>
        {
            // An instance already in the list is left in place; only an absent one is added.
            if (!sensors.Contains(sensor))
                sensors.Add(sensor);
        });

        public void DeleteSensor(SensorViewModel sensor) => OnUi(() =>
        {
            // The sensor is removed from both lists, so ConnectedSensors keeps only known sensors.
            // No SensorsStateChanged event is raised here.
            sensors.Remove(sensor);
            ConnectedSensors.Remove(sensor);
        });

        public void AddOrUpdateSource(SourceDevice source) => OnUi(() =>
        {
            // An instance already in the list is left in place.
            if (!Sources.Contains(source))
                Sources.Add(source);
        });

        /// <summary>
        /// Sensors from this source stay in the sensor list.
        /// </summary>
        public void DeleteSource(SourceDevice source) => OnUi(() => Sources.Remove(source));

        /// <summary>
        /// The steps run in order: mark the sensor inactive, remove it, then raise the event.
        /// Handlers therefore see the updated list, and the flag is false once the last sensor is
        /// gone.
        /// </summary>
        private void Disconnect(SensorViewModel sensor)
        {
            sensor.Connection = SensorConnection.Inactive;
            ConnectedSensors.Remove(sensor);
            SensorsStateChanged?.Invoke(this, ConnectedSensors.Any());
        }

        /// <summary>
        /// Matches on address alone. A call with a different type for an existing address returns
        /// the existing source unchanged.
        /// </summary>
        private SourceDevice Source(SourceType type, string address)
        {
            var source = Sources.FirstOrDefault(s => s.Address == address);
            if (source == null)
                Sources.Add(source = new SourceDevice(type, address));
            return source;
        }

        /// <summary>
        /// The sensor of the uid, a BAT2 Modbus scale at its address on the source when it is new.
        /// </summary>
        private SensorViewModel Sensor(string source, string uid)
        {
            // Matches on uid alone; the source argument is used only when creating a sensor.
            var sensor = sensors.FirstOrDefault(s => s.Uid == uid);
            if (sensor == null)
            {
                // The address comes from the text after the last dash: "src-7" gives 7. With no
                // dash the whole uid is parsed. A parse failure leaves 0, and the name then
                // becomes "0".
                int.TryParse(uid.Substring(uid.LastIndexOf('-') + 1), out var address);
                sensors.Add(sensor = new Bat2ModbusSensorViewModel(source, address) { Uid = uid, Name = address.ToString() });
            }

            return sensor;
        }

        /// <summary>
        /// Serializes the actions that OnUi runs directly: while no UI dispatcher is known, or when
        /// already on the UI thread.
        /// </summary>
        private readonly object changes = new object();

        private void OnUi(Action action)
        {
            var dispatcher = DispatcherHelper.UIDispatcher;
            // While DispatcherHelper has no dispatcher, actions run on the calling thread under
            // the lock. Dispatcher.Invoke is synchronous, so the caller waits until the UI thread
            // has run the action.
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(DispatcherPriority.Normal, action);
                return;
            }

            lock (changes)
                action();
        }

        private static Syvilin.Bat.Collector.Models.StatisticSample ToShown(Syvilin.Bat.Common.Sample.Statistics.StatisticSample statistic)
        {
            // Converts the data's average from the statistic's unit to grams and rounds it to an
            // int. Null data gives null.
            int? Average(StatData data) => data == null ? (int?)null : (int)Math.Round(ConvertWeight.Convert(data.Average, statistic.Unit, WeightUnits.Gram));

            // MaleData being present marks the sample as split by sex. Otherwise FemaleData's
            // average is shown as UndefinedValue and the sex fields stay null.
            var sexes = statistic.MaleData != null;
            // Only data with samples counts toward Value, which is the count-weighted mean in
            // grams and is not rounded. Example: 3 samples averaging 100 and 1 averaging 200 give
            // (300+200)/4 = 125. With no such data, Value is 0.
            var all = new[] { statistic.FemaleData, statistic.MaleData }.Where(d => d != null && d.Count > 0).ToList();
            return new Syvilin.Bat.Collector.Models.StatisticSample
            {
                SensorUid = statistic.SensorUid,
                TimeStamp = statistic.TimeStamp,
                FemaleValue = sexes ? Average(statistic.FemaleData) : null,
                MaleValue = sexes ? Average(statistic.MaleData) : null,
                UndefinedValue = sexes ? null : Average(statistic.FemaleData),
                Value = all.Count == 0 ? 0 : ConvertWeight.Convert(all.Sum(d => (double)d.Average * d.Count) / all.Sum(d => d.Count), statistic.Unit, WeightUnits.Gram)
            };
        }
    }
}
