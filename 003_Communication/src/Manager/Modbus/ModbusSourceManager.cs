using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Communication.Connectivity;
using Communication.Connectivity.Modbus;
using NLog;
using Settings.DeviceSettings;
using Settings.DeviceSettings.SourceSettings;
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
    /// A gateway that refused, or whose master reports its communication crashed, gets its master built again on its
    /// connection every minute (as often as the scales' bird weights are read); configured scales that didn't answer
    /// are looked for again then.
    /// </summary>
    public sealed class ModbusSourceManager : IModbusSourceManager, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan reconnectInterval = TimeSpan.FromMinutes(1);
        private readonly DeviceSettingsTree devices;
        private readonly CommunicationParameters parameters;
        private readonly IProcessQueue queue;
        private readonly Guid terminalId;
        private readonly Func<ITimer> timerFactory;
        private readonly List<ModbusConnectivitySource> sources = new List<ModbusConnectivitySource>();
        private readonly Dictionary<string, EthernetSource> connections = new Dictionary<string, EthernetSource>();
        private ITimer reconnectTimer;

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
            Connect();
            reconnectTimer = (timerFactory ?? TimerAdapter.Factory)();
            reconnectTimer.Elapsed += (sender, e) => Connect();
            reconnectTimer.AutoReset = true;
            reconnectTimer.Interval = reconnectInterval.TotalMilliseconds;
            reconnectTimer.Start();
        }

        /// <summary>
        /// Connects each gateway that has no source and looks on each for its configured scales that have no device.
        /// </summary>
        private void Connect()
        {
            lock (sources)
            {
                foreach (var settings in devices.EthernetSources)
                {
                    var source = sources.FirstOrDefault(s => s.Id == settings.Address) ?? Connect(settings);
                    foreach (var device in settings.Devices)
                        if (source != null && sources.Contains(source) && source.ActiveSources.All(s => s.Address != device.Address))
                            source.AddScale(device.Address);
                }
            }
        }

        private ModbusConnectivitySource Connect(EthernetSourceSettings settings)
        {
            if (!connections.TryGetValue(settings.Address, out var connection))
                connections.Add(settings.Address, connection = new EthernetSource());
            try
            {
                connection.ParseEndPoint(settings.Address);
                var master = new Bat2ModbusMaster(connection, parameters);
                var source = new ModbusConnectivitySource(settings.Address, master, queue, terminalId, timerFactory);
                master.CommunicationCrashed += (sender, e) => Lost(source);
                sources.Add(source);
                SourceConnected?.Invoke(this, source);
                return source;
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                logger.Warn(e, $"Gateway {settings.Address} not connected");
                connection.Dispose();
                return null;
            }
        }

        /// <summary>
        /// The gateway's source and its devices are disconnected; the timer connects it again.
        /// </summary>
        private void Lost(ModbusConnectivitySource source)
        {
            lock (sources)
            {
                if (!sources.Remove(source))
                    return;
                logger.Warn($"Gateway {source.Id} lost");
                source.Dispose();
                SourceDisconnected?.Invoke(this, source);
            }
        }

        public void Dispose()
        {
            reconnectTimer?.Stop();
            lock (sources)
            {
                foreach (var source in sources.ToArray())
                {
                    source.Dispose();
                    sources.Remove(source);
                    SourceDisconnected?.Invoke(this, source);
                }

                foreach (var connection in connections.Values)
                    connection.Dispose();
                connections.Clear();
            }
        }
    }
}
