using System;
using System.Collections.Generic;
using System.Linq;
using Communication.Connectivity;
using Communication.Contract.Wcf.BindingConstants;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums;
using Communication.Contract.Wcf.DataSources;
using Settings.Core;
using Syvilin.Bat.Collector.Core.Service_References;
using Syvilin.Bat.Collector.Models;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.DeviceStatusInfo;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Syvilin.Bat.Collector.Service_References.Modbus
{
    /// <summary>
    /// The GUI's client of the service's Modbus data sources: while connected it gets the connects, disconnects,
    /// activations and samples and a scale's name, version and configuration and hands them to the devices; it sends
    /// the device commands (sources, scan, activation, names, configuration), the feedback and the debug mode to the
    /// service. A command answers false when it could not be sent.
    /// </summary>
    public class ModbusConnectionCommands : BaseWcfSubscriptionClient<IModbusService>, IModbusCommands, IDiagnostic, IServiceCommands
    {
        private readonly IHardwareDevices devices;
        private readonly ServiceClientErrors errors;

        public ModbusConnectionCommands(IHardwareDevices devices, string address = ServiceNetPipeBindingConstants.ModbusPipeAddress,
            Action<string> errorAction = null)
            : this(new ModbusConnectionCallbacks(devices), devices, address, new ServiceClientErrors(errorAction))
        {
        }

        /// <summary>
        /// The public constructor builds the callbacks and the errors object; this one hands them
        /// to the base and keeps them here.
        /// </summary>
        private ModbusConnectionCommands(ModbusConnectionCallbacks callbacks, IHardwareDevices devices, string address, ServiceClientErrors errors)
            : base(callbacks, address, errors.Report)
        {
            this.devices = devices;
            this.errors = errors;
            Address = address;
            // The scan's progress is raised again with this client as the sender.
            callbacks.ScanProgressed += (sender, percent) => ScanProgress?.Invoke(this, percent);
        }

        public string Address { get; }

        public event EventHandler<double> ScanProgress;

        /// <summary>
        /// Subscribes to the service's callbacks and asks for what is connected now.
        /// </summary>
        public bool Connect(string address)
        {
            // Cleared first so an earlier failure does not count; errors the base reports go
            // through errors.Report and set Failed.
            errors.Failed = false;
            Subscribe();
            // What is connected is asked for only once the subscription went through; a failure
            // here also makes Connect answer false.
            if (!errors.Failed)
                TrySend(() => Channel.GetConnected());
            return !errors.Failed;
        }

        /// <summary>
        /// Unsubscribes; the service's sources and devices count as disconnected.
        /// </summary>
        public bool Disconnect(string address)
        {
            errors.Failed = false;
            Unsubscribe();
            // The Ethernet sources are marked disconnected even when unsubscribing failed.
            devices.DisconnectDevices(SourceType.Ethernet);
            return !errors.Failed;
        }

        /// <summary>
        /// The debug mode and the feedback give no answer; a failure is told only through the error
        /// action.
        /// </summary>
        public void SetDebugMode(bool enable) => TrySend(() => Channel.SetDebugMode(enable));

        public void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles) =>
            TrySend(() => Channel.SendFeedback(feedbackFileName, message, includeDiagnosticFiles));

        public Func<string, bool> AddSourceCommand() => source => Send(() => Channel.AddSource(source));

        public Func<string, bool> RemoveSourceCommand() => source => Send(() => Channel.RemoveSource(source));

        /// <summary>
        /// Both sequences are copied to arrays for the call, so a null one throws here rather than
        /// answering false.
        /// </summary>
        public Func<IEnumerable<string>, IEnumerable<byte>, bool> ScanComPortCommand() => (ports, addresses) => Send(() => Channel.Scan(ports.ToArray(), addresses.ToArray()));

        public Func<string, IEnumerable<string>, bool> ActivateDeviceCommand() => (source, uids) => Send(() => Channel.ActivateDevices(source, uids.ToArray()));

        public Func<string, IEnumerable<string>, bool> DeactivateDeviceCommand() => (source, uids) => Send(() => Channel.DeactivateDevices(source, uids.ToArray()));

        public Func<string, CommunicationParameters, bool> ChangeCommunicationParamsForPort() => (port, parameters) => Send(() => Channel.ChangeCommunicationParameters(port, parameters));

        public Func<string, byte, bool> GetDeviceNameCommand() => (source, address) => Send(() => Channel.GetDeviceName(source, address));

        public Func<string, byte, string, bool> ChangeDeviceNameCommand() => (source, address, name) => Send(() => Channel.ChangeDeviceName(source, address, name));

        public Func<string, byte, bool> GetDeviceConfigurationCommand() => (source, address) => Send(() => Channel.GetDeviceConfiguration(source, address));

        /// <summary>
        /// False only when this action reported an error; Failed is cleared first, so an earlier
        /// failure does not count.
        /// </summary>
        private bool Send(Action action)
        {
            errors.Failed = false;
            TrySend(action);
            return !errors.Failed;
        }
    }

    /// <summary>
    /// The service's callbacks handed to the devices: a uid "source-address" is a scale of that source, any other uid
    /// a source; a scan's progress is told on.
    /// </summary>
    public class ModbusConnectionCallbacks : IDataSourceCallback
    {
        private readonly IHardwareDevices devices;

        public ModbusConnectionCallbacks(IHardwareDevices devices)
        {
            this.devices = devices;
        }

        public event EventHandler<double> ScanProgressed;

        public void SampleReaded(TimeSample sample) => devices.SampleRead(sample);

        public void Activated(string portId, string deviceAddress) => devices.ActivateDevice(Syvilin.Bat.Common.DeviceType.Scale, portId, $"{portId}-{deviceAddress}");

        public void Deactivated(string portId, string deviceAddress) => devices.DeactivateDevice(Syvilin.Bat.Common.DeviceType.Scale, portId, $"{portId}-{deviceAddress}");

        public void ScanProgress(Percent percent) => ScanProgressed?.Invoke(this, (double)percent);

        public void DeviceConfiguration(string portId, string deviceAddress, DeviceConfiguration configuration) =>
            devices.Configuration(new DeviceIdentification { Source = portId, Address = deviceAddress }, configuration);

        public void DeviceNameRead(string portId, string deviceAddress, string name) =>
            devices.Name(new DeviceIdentification { Source = portId, Address = deviceAddress }, name);

        public void DeviceVersion(string portId, string deviceAddress, DeviceVersion version) =>
            devices.Version(new DeviceIdentification { Source = portId, Address = deviceAddress }, version);

        public void Connected(SourceConnectivityInfo device)
        {
            var uid = device.Device.SensorUid;
            if (IsScale(uid, out var source))
                devices.ConnectDevice(Syvilin.Bat.Common.DeviceType.Scale, source, uid);
            else
                devices.ConnectDevice(SourceType.Ethernet, uid);
        }

        public void Disconnected(SourceConnectivityInfo device)
        {
            var uid = device.Device.SensorUid;
            if (IsScale(uid, out var source))
                devices.DisconnectDevice(Syvilin.Bat.Common.DeviceType.Scale, source, uid);
            else
                devices.DisconnectDevice(SourceType.Ethernet, uid);
        }

        /// <summary>
        /// A scale's uid ends in a dash and a byte after the last dash. "a-b-3" gives source "a-b"
        /// and true. "gw-300", "gw-x" and "gw-" give false, and so do a uid with no dash or only a
        /// leading dash, which keeps the whole uid as source.
        /// </summary>
        private static bool IsScale(string uid, out string source)
        {
            var dash = uid.LastIndexOf('-');
            source = dash > 0 ? uid.Substring(0, dash) : uid;
            return dash > 0 && byte.TryParse(uid.Substring(dash + 1), out _);
        }
    }
}
