using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Communication.Connectivity;
using Communication.Connectivity.Modbus;
using Communication.DataSource.Modbus;
using NLog;
using Settings;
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
        /// <summary>
        /// Adds the gateway ("host:port") to the settings and connects it.
        /// </summary>
        void AddSource(string address);

        /// <summary>
        /// Removes the gateway from the settings and disconnects it.
        /// </summary>
        void RemoveSource(string address);

        /// <summary>
        /// Looks on the connected gateways for scales at the addresses that have no device yet; a scale found is
        /// connected, not active. The progress (0-100) is told after each address.
        /// </summary>
        void Scan(IEnumerable<string> addresses, IEnumerable<byte> scaleAddresses, Action<double> progress);

        /// <summary>
        /// Activates (reads and keeps in the settings) or deactivates (stops reading and leaves out of the settings)
        /// the gateway's scales by their uids.
        /// </summary>
        void Activate(string address, IEnumerable<string> uids, bool activate);

        void SetCommunicationParameters(string address, CommunicationParameters parameters);

        /// <summary>
        /// The scale at the address of the gateway, null when it has none.
        /// </summary>
        Bat2ModbusDataSource Find(string address, byte scaleAddress);
    }

    /// <summary>
    /// The Modbus gateways of the settings: each is connected through a <see cref="Bat2ModbusMaster"/>, reported
    /// as a source, and its configured scales that answer become its devices. The scales' requests run on the queue.
    /// A gateway that refused, or whose master reports its communication crashed, gets its master built again on its
    /// connection every minute (as often as the scales' bird weights are read); configured scales that didn't answer
    /// are looked for again then. Changes of the gateways and the active scales are saved in the settings.
    /// </summary>
    public sealed class ModbusSourceManager : IModbusSourceManager, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan reconnectInterval = TimeSpan.FromMinutes(1);
        private readonly IManagerSettings settings;
        private readonly CommunicationParameters parameters;
        private readonly Dictionary<string, CommunicationParameters> gatewayParameters = new Dictionary<string, CommunicationParameters>();
        private readonly IProcessQueue queue;
        private readonly Guid terminalId;
        private readonly Func<ITimer> timerFactory;
        private readonly List<ModbusConnectivitySource> sources = new List<ModbusConnectivitySource>();
        private readonly Dictionary<string, EthernetSource> connections = new Dictionary<string, EthernetSource>();
        private ITimer reconnectTimer;

        public ModbusSourceManager(IManagerSettings settings, CommunicationParameters parameters, IProcessQueue queue, Guid terminalId, Func<ITimer> timerFactory = null)
        {
            this.settings = settings;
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
                foreach (var gateway in settings.LoadDevices(false).EthernetSources.ToArray())
                {
                    var source = Source(gateway.Address) ?? Connect(gateway);
                    foreach (var device in gateway.Devices.ToArray())
                        if (source != null && sources.Contains(source) && !source.Activate(device.Address, true))
                            source.AddScale(device.Address);
                }
            }
        }

        private ModbusConnectivitySource Connect(EthernetSourceSettings gateway)
        {
            if (!connections.TryGetValue(gateway.Address, out var connection))
                connections.Add(gateway.Address, connection = new EthernetSource());
            try
            {
                connection.ParseEndPoint(gateway.Address);
                var master = new Bat2ModbusMaster(connection, gatewayParameters.TryGetValue(gateway.Address, out var changed) ? changed : parameters);
                var source = new ModbusConnectivitySource(gateway.Address, master, queue, terminalId, timerFactory);
                master.CommunicationCrashed += (sender, e) => Lost(source);
                sources.Add(source);
                SourceConnected?.Invoke(this, source);
                return source;
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                logger.Warn(e, $"Gateway {gateway.Address} not connected");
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

        public void AddSource(string address)
        {
            lock (sources)
            {
                var gateways = settings.LoadDevices(false).EthernetSources;
                if (gateways.All(g => g.Address != address))
                    gateways.Add(new EthernetSourceSettings { Address = address });
                settings.SaveDevices();
            }

            Connect();
        }

        public void RemoveSource(string address)
        {
            lock (sources)
            {
                settings.LoadDevices(false).EthernetSources.RemoveAll(g => g.Address == address);
                settings.SaveDevices();
                var source = Source(address);
                if (source != null)
                    Lost(source);
                if (connections.TryGetValue(address, out var connection))
                    connection.Dispose();
                connections.Remove(address);
            }
        }

        public void Scan(IEnumerable<string> addresses, IEnumerable<byte> scaleAddresses, Action<double> progress)
        {
            var scans = addresses.SelectMany(a => scaleAddresses.Select(scale => new { Gateway = a, Scale = scale })).ToList();
            for (var i = 0; i < scans.Count; i++)
            {
                lock (sources)
                {
                    var source = Source(scans[i].Gateway);
                    if (source != null && source.Find(scans[i].Scale) == null)
                        source.AddScale(scans[i].Scale, false);
                }

                progress(100.0 * (i + 1) / scans.Count);
            }
        }

        public void Activate(string address, IEnumerable<string> uids, bool activate)
        {
            lock (sources)
            {
                var gateway = settings.LoadDevices(false).EthernetSources.FirstOrDefault(g => g.Address == address);
                var source = Source(address);
                foreach (var uid in uids)
                {
                    if (gateway == null || !byte.TryParse(uid.Substring(uid.LastIndexOf('-') + 1), out var scale))
                        continue;
                    source?.Activate(scale, activate);
                    gateway.Devices.RemoveAll(d => !activate && d.Address == scale);
                    if (activate && gateway.Devices.All(d => d.Address != scale))
                        gateway.Devices.Add(new ModbusDeviceSettings { Address = scale });
                }

                settings.SaveDevices();
            }
        }

        public void SetCommunicationParameters(string address, CommunicationParameters parameters)
        {
            lock (sources)
            {
                gatewayParameters[address] = parameters;
                Source(address)?.Master.SetCommunicationParameters(parameters);
            }
        }

        public Bat2ModbusDataSource Find(string address, byte scaleAddress)
        {
            lock (sources)
                return Source(address)?.Find(scaleAddress);
        }

        /// <summary>
        /// The connected source of the gateway, null when it has none.
        /// </summary>
        private ModbusConnectivitySource Source(string address) => sources.FirstOrDefault(s => s.Id == address);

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
