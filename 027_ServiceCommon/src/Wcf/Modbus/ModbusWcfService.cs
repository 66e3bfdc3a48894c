using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Communication.Connectivity.Modbus;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums;
using Communication.Contract.Wcf.DataSources;
using Communication.DataSource.Modbus;
using Communication.EventToQueue;
using Communication.Manager.Modbus;
using NLog;
using Syvilin.Bat.Common;
using Syvilin.Bat.Modbus.Common.Parameters;
using Syvilin.Mqueue;
using Version = Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums.Version;

namespace ServiceCommon.Wcf.Modbus
{
    /// <summary>
    /// The Modbus data sources' WCF service: samples, connects and activations from the queue to the subscribers,
    /// and the GUI's commands carried out on the source manager (a scan's progress and a scale's name, version and
    /// configuration go out by the callbacks); LastAction tells the diagnostic service when it last published.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ModbusWcfService : BaseDataSourceCallback<IDataSourceCallback>, IModbusService
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IProcessQueue processQueue;
        private readonly IModbusSourceManager sourceManager;

        public ModbusWcfService(IProcessQueue processQueue, IModbusSourceManager sourceManager, Settings.Core.IDiagnostic diagnosticSetup)
            : base(processQueue, sourceManager, diagnosticSetup)
        {
            this.processQueue = processQueue;
            this.sourceManager = sourceManager;
            processQueue.AddProcessing<SourceActivityInfo>(info =>
            {
                Publish(info.Device.Activated ? nameof(IDataSourceCallback.Activated) : nameof(IDataSourceCallback.Deactivated), info.Port, info.Device.Address.ToString());
                return true;
            });
            processQueue.AddProcessing<Percent>(percent =>
            {
                Publish(nameof(IDataSourceCallback.ScanProgress), percent);
                return true;
            });
        }

        public void AddSource(string source) => sourceManager.AddSource(source);

        public void RemoveSource(string source) => sourceManager.RemoveSource(source);

        /// <summary>
        /// Runs apart from the calls; its progress goes through the queue, after the connects of the scales found.
        /// A connected scale the service already has at an address is told as connected again first, since a client
        /// may have dropped it (a removed scale stays connected, inactive).
        /// </summary>
        public void Scan(string[] sources, byte[] addresses) => Task.Run(() =>
        {
            foreach (var source in sourceManager.ConnectedSources.Where(s => sources.Contains(s.Id)).ToList())
                foreach (var scale in source.ConnectedSources.OfType<IModbusDataSource>().Where(d => addresses.Contains(d.Address)).ToList())
                    processQueue.Enqueue(source.CreateSourceConnectivityInfo(scale, true));
            sourceManager.Scan(sources, addresses, percent => processQueue.Enqueue((Percent)percent));
        });

        public void ActivateDevices(string source, string[] uids) => sourceManager.Activate(source, uids, true);

        public void DeactivateDevices(string source, string[] uids) => sourceManager.Activate(source, uids, false);

        public void ChangeCommunicationParameters(string source, CommunicationParameters parameters) =>
            sourceManager.SetCommunicationParameters(source, parameters);

        public void GetDeviceName(string source, byte address) => Request(source, address, scale => scale.GetScaleName());

        /// <summary>
        /// Writes the name and reads it back.
        /// </summary>
        public void ChangeDeviceName(string source, byte address, string name) => Request(source, address, scale =>
        {
            scale.SetScaleName(name);
            scale.GetScaleName();
        });

        public void GetDeviceConfiguration(string source, byte address) => Request(source, address, scale =>
        {
            scale.GetConfiguration();
            scale.GetVersion();
        });

        private void Request(string source, byte address, Action<Bat2ModbusDataSource> request)
        {
            var scale = sourceManager.Find(source, address);
            if (scale == null)
            {
                logger.Warn($"No scale at address {address} of {source}.");
                return;
            }

            scale.ResponseRead -= ResponseRead;
            scale.ResponseRead += ResponseRead;
            request(scale);
        }

        private void ResponseRead(object sender, ModbusResponse response)
        {
            var scale = (Bat2ModbusDataSource)sender;
            var source = scale.Id.Substring(0, scale.Id.LastIndexOf('-'));
            var address = scale.Address.ToString();
            switch (response.Request)
            {
                case Bat2Request.ScaleName:
                    Publish(nameof(IDataSourceCallback.DeviceNameRead), source, address, (string)response.Data);
                    break;
                case Bat2Request.Version:
                    var version = (Version)response.Data;
                    Publish(nameof(IDataSourceCallback.DeviceVersion), source, address, version == Version.V111 ? DeviceVersion.V111
                        : version == Version.V150 ? DeviceVersion.V150_NOT_SUPPORTED : DeviceVersion.V153);
                    break;
                case Bat2Request.Configuration:
                    Publish(nameof(IDataSourceCallback.DeviceConfiguration), source, address, new DeviceConfiguration());
                    break;
            }
        }
    }
}
