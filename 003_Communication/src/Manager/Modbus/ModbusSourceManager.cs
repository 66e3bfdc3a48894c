using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Communication.Connectivity;
using Communication.Connectivity.Modbus;
using NLog;
using Settings.DeviceSettings;
using Syvilin.Bat.Modbus.Bat2Scale;
using Syvilin.Bat.Modbus.Common.Connectivity;
using Syvilin.Bat.Modbus.Common.Parameters;
using Syvilin.Mqueue;
using Utilities.Timer;

namespace Communication.Manager.Modbus
{
    public interface IModbusSourceManager : ISourceManager
    {
    }

    /// <summary>
    /// The Modbus gateways of the settings: each is connected through a <see cref="Bat2ModbusMaster"/>, reported
    /// as a source, and its configured scales that answer become its devices. The scales' requests run on the queue.
    /// </summary>
    public sealed class ModbusSourceManager : IModbusSourceManager, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly DeviceSettingsTree devices;
        private readonly CommunicationParameters parameters;
        private readonly IProcessQueue queue;
        private readonly Guid terminalId;
        private readonly Func<ITimer> timerFactory;
        private readonly List<ModbusConnectivitySource> sources = new List<ModbusConnectivitySource>();
        private readonly List<EthernetSource> connections = new List<EthernetSource>();

        public ModbusSourceManager(DeviceSettingsTree devices, CommunicationParameters parameters, IProcessQueue queue, Guid terminalId, Func<ITimer> timerFactory = null)
        {
            this.devices = devices;
            this.parameters = parameters;
            this.queue = queue;
            this.terminalId = terminalId;
            this.timerFactory = timerFactory;
        }

        public event EventHandler<IConnectivitySource> SourceConnected;

        public event EventHandler<IConnectivitySource> SourceDisconnected;

        public IEnumerable<IConnectivitySource> ConnectedSources => sources;

        public void Start()
        {
            foreach (var settings in devices.EthernetSources)
            {
                var connection = new EthernetSource();
                try
                {
                    connection.ParseEndPoint(settings.Address);
                    var master = new Bat2ModbusMaster(connection, parameters);
                    connections.Add(connection);
                    var source = new ModbusConnectivitySource(settings.Address, master, queue, terminalId, timerFactory);
                    sources.Add(source);
                    SourceConnected?.Invoke(this, source);
                    foreach (var device in settings.Devices)
                        source.AddScale(device.Address);
                }
                catch (Exception e) when (e is SocketException || e is InvalidOperationException)
                {
                    logger.Warn(e, $"Gateway {settings.Address} not connected");
                    connection.Dispose();
                }
            }
        }

        public void Dispose()
        {
            foreach (var source in sources.ToArray())
            {
                source.Dispose();
                sources.Remove(source);
                SourceDisconnected?.Invoke(this, source);
            }

            connections.ForEach(c => c.Dispose());
            connections.Clear();
        }
    }
}
