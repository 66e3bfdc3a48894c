using System;
using System.Collections.Generic;
using Communication.Connectivity;
using Communication.Contract.Wcf.BindingConstants;
using Communication.Contract.Wcf.DataSources;
using NLog;
using Settings.Core;
using Syvilin.Bat.Collector.Core.Service_References;
using Syvilin.Bat.Common.DeviceStatusInfo;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Syvilin.Bat.Collector.Service_References.Modbus
{
    /// <summary>
    /// The GUI's client of the service's Modbus data sources: while connected it gets the connects, disconnects and
    /// samples and hands them to the devices; it sends the feedback and the debug mode to the service. The service
    /// offers no operation for the device commands (sources, scan, activation, names, configuration): they answer
    /// false.
    /// </summary>
    public class ModbusConnectionCommands : BaseWcfSubscriptionClient<IDataSource>, IModbusCommands, IDiagnostic, IServiceCommands
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IHardwareDevices devices;
        private readonly ServiceClientErrors errors;

        public ModbusConnectionCommands(IHardwareDevices devices, string address = ServiceNetPipeBindingConstants.ModbusPipeAddress,
            Action<string> errorAction = null)
            : this(devices, address, new ServiceClientErrors(errorAction))
        {
        }

        private ModbusConnectionCommands(IHardwareDevices devices, string address, ServiceClientErrors errors)
            : base(new ModbusConnectionCallbacks(devices), address, errors.Report)
        {
            this.devices = devices;
            this.errors = errors;
            Address = address;
        }

        public string Address { get; }

        /// <summary>
        /// Subscribes to the service's callbacks and asks for what is connected now.
        /// </summary>
        public bool Connect(string address)
        {
            errors.Failed = false;
            Subscribe();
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
            devices.DisconnectDevices(SourceType.Ethernet);
            return !errors.Failed;
        }

        public void SetDebugMode(bool enable) => TrySend(() => Channel.SetDebugMode(enable));

        public void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles) =>
            TrySend(() => Channel.SendFeedback(feedbackFileName, message, includeDiagnosticFiles));

        public Func<string, bool> AddSourceCommand() => source => NotOffered("adding a source");

        public Func<string, bool> RemoveSourceCommand() => source => NotOffered("removing a source");

        public Func<IEnumerable<string>, IEnumerable<byte>, bool> ScanComPortCommand() => (ports, addresses) => NotOffered("scanning ports");

        public Func<string, IEnumerable<string>, bool> ActivateDeviceCommand() => (source, uids) => NotOffered("activating a device");

        public Func<string, IEnumerable<string>, bool> DeactivateDeviceCommand() => (source, uids) => NotOffered("deactivating a device");

        public Func<string, CommunicationParameters, bool> ChangeCommunicationParamsForPort() => (port, parameters) => NotOffered("changing the communication parameters");

        public Func<string, byte, bool> GetDeviceNameCommand() => (source, address) => NotOffered("reading a device's name");

        public Func<string, byte, string, bool> ChangeDeviceNameCommand() => (source, address, name) => NotOffered("renaming a device");

        public Func<string, byte, bool> GetDeviceConfigurationCommand() => (source, address) => NotOffered("reading a device's configuration");

        private static bool NotOffered(string what)
        {
            logger.Warn($"The service offers no {what}.");
            return false;
        }
    }

    /// <summary>
    /// The service's data source callbacks handed to the devices: a uid "source-address" is a scale of that
    /// source, any other uid a source.
    /// </summary>
    public class ModbusConnectionCallbacks : IDataSourceCallback
    {
        private readonly IHardwareDevices devices;

        public ModbusConnectionCallbacks(IHardwareDevices devices)
        {
            this.devices = devices;
        }

        public void SampleReaded(TimeSample sample) => devices.SampleRead(sample);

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

        private static bool IsScale(string uid, out string source)
        {
            var dash = uid.LastIndexOf('-');
            source = dash > 0 ? uid.Substring(0, dash) : uid;
            return dash > 0 && byte.TryParse(uid.Substring(dash + 1), out _);
        }
    }
}
