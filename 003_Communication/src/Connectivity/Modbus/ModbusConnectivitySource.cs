using System;
using System.Collections.Generic;
using Communication.DataSource.Modbus;
using NLog;
using Syvilin.Bat.Modbus.Bat2Scale;
using Syvilin.Bat.Modbus.Bat2Scale.Registers;
using Syvilin.Mqueue;
using Utilities.Timer;

namespace Communication.Connectivity.Modbus
{
    /// <summary>
    /// A Modbus gateway on Ethernet and the BAT2 scales found behind it. A scale is connected while its reads
    /// succeed: a failed read disconnects it, the next good one connects it again.
    /// </summary>
    public sealed class ModbusConnectivitySource : ConnectivitySource, IModbusConnectivitySource, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Bat2ModbusMaster master;
        private readonly IProcessQueue queue;
        private readonly Guid terminalId;
        private readonly Func<ITimer> timerFactory;
        private readonly List<IModbusDataSource> activeSources = new List<IModbusDataSource>();

        public ModbusConnectivitySource(string id, Bat2ModbusMaster master, IProcessQueue queue, Guid terminalId, Func<ITimer> timerFactory = null)
            : base(id, SourceType.Ethernet)
        {
            this.master = master;
            this.queue = queue;
            this.terminalId = terminalId;
            this.timerFactory = timerFactory;
        }

        public event EventHandler<IModbusDataSource> SourceActivated;

        public event EventHandler<IModbusDataSource> SourceDeactivated;

        public IEnumerable<IModbusDataSource> ActiveSources => activeSources;

        /// <summary>
        /// Looks for a scale at the address; a scale found gets its data source, connected and activated.
        /// </summary>
        public bool AddScale(byte address)
        {
            IBat2ModbusRegisterRw scale = null;
            if (!master.IsScaleConnected(address, ref scale))
            {
                logger.Warn($"No scale at address {address} of {Id}");
                return false;
            }

            var dataSource = new Bat2ModbusDataSource(scale, queue, address, terminalId, Id, null, timerFactory);
            dataSource.CommunicationOkStatusChanged += (sender, ok) =>
            {
                if (ok)
                    OnSourceConnected(dataSource);
                else
                    OnSourceDisconnected(dataSource);
            };
            OnSourceConnected(dataSource);
            dataSource.Activate();
            activeSources.Add(dataSource);
            SourceActivated?.Invoke(this, dataSource);
            return true;
        }

        public void Dispose()
        {
            foreach (var dataSource in activeSources.ToArray())
            {
                dataSource.Dispose();
                activeSources.Remove(dataSource);
                SourceDeactivated?.Invoke(this, dataSource);
                OnSourceDisconnected(dataSource);
            }
        }
    }
}
