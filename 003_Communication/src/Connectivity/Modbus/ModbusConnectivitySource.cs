using System;
using System.Collections.Generic;
using System.Linq;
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
    /// succeed: a failed read disconnects it, the next good one connects it again. Only an active scale is read.
    /// </summary>
    public sealed class ModbusConnectivitySource : ConnectivitySource, IModbusConnectivitySource, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Bat2ModbusMaster master;
        private readonly IProcessQueue queue;
        private readonly Guid terminalId;
        private readonly Func<ITimer> timerFactory;
        private readonly List<IModbusDataSource> activeSources = new List<IModbusDataSource>();
        private readonly List<Bat2ModbusDataSource> dataSources = new List<Bat2ModbusDataSource>();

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

        public Bat2ModbusMaster Master => master;

        public Bat2ModbusDataSource Find(byte address) => dataSources.FirstOrDefault(d => d.Address == address);

        /// <summary>
        /// Looks for a scale at the address; a scale found gets its data source, connected and, when asked, activated.
        /// </summary>
        public bool AddScale(byte address, bool activate = true)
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
            dataSources.Add(dataSource);
            OnSourceConnected(dataSource);
            if (activate)
                Activate(address, true);
            return true;
        }

        /// <summary>
        /// Starts or stops reading the scale at the address; false when no scale was found there.
        /// </summary>
        public bool Activate(byte address, bool activate)
        {
            var dataSource = Find(address);
            if (dataSource == null || activeSources.Contains(dataSource) == activate)
                return dataSource != null;
            if (activate)
            {
                dataSource.Activate();
                activeSources.Add(dataSource);
                SourceActivated?.Invoke(this, dataSource);
            }
            else
            {
                dataSource.Deactivate();
                activeSources.Remove(dataSource);
                SourceDeactivated?.Invoke(this, dataSource);
            }

            return true;
        }

        public void Dispose()
        {
            foreach (var dataSource in dataSources.ToArray())
            {
                dataSource.Dispose();
                dataSources.Remove(dataSource);
                if (activeSources.Remove(dataSource))
                    SourceDeactivated?.Invoke(this, dataSource);
                OnSourceDisconnected(dataSource);
            }
        }
    }
}
