using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using Communication.Contract.Wcf.BindingConstants;
using Communication.Contract.Wcf.DataSources;
using Communication.Contract.Wcf.WebApi;
using DataSourceExtensions = Communication.DataSource.DataSourceExtensions;
using Communication.EventToQueue;
using Communication.Manager.Modbus;
using NLog;
using Repository.Web;
using Repository.Web.WebApi;
using ServiceCommon.Wcf.Modbus;
using ServiceCommon.Wcf.WebLogin;
using Settings;
using Settings.Core;
using Settings.DataSourceSettings.Modbus;
using Syvilin.HardwareId;
using Syvilin.Mqueue;
using Utilities.Timer;

namespace ModbusSensors.Service
{
    /// <summary>
    /// The collector's Windows service: reads the BAT2 scales behind the Modbus gateways of the settings, hands
    /// their samples to the GUI (WCF) and to the cloud, and takes the GUI's login and device synchronization.
    /// </summary>
    public class ModbusSensorsService : ServiceBase
    {
        public const string Name = "ModbusSensorsService";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        /// <summary>
        /// Joins the parts on the settings; <see cref="Start"/> sets them going.
        /// </summary>
        public ModbusSensorsService(ManagerSettings settings, IDiagnostic diagnostic, Func<ITimer> timerFactory = null)
        {
            ServiceName = Name;
            Settings = settings;
            ModbusQueue = new ProcessQueue("Modbus");
            DataQueue = new ProcessQueue("Data");
            var devices = settings.LoadDevices(false);
            var parameters = (settings.Settings.Sources.FirstOrDefault() ?? new ModbusManagerSettings()).CommunicationParameters;
            SourceManager = new ModbusSourceManager(settings, parameters, ModbusQueue, HwId.SystemId, timerFactory);
            eventsToQueue = new ManagerEventsToQueue(SourceManager, new IQueue[] { DataQueue });

            var deviceMapping = devices.EthernetSources
                .SelectMany(s => s.Devices.Select(d => new { Uid = DataSourceExtensions.FormatIdOfDataSource(d.Address, s.Address), d.Guid }))
                .ToDictionary(d => d.Uid, d => d.Guid);
            WebApi = new WebApi(deviceMapping, settings);
            webRepository = new WebRepository(WebApi, DataQueue);

            ModbusService = new ModbusWcfService(DataQueue, SourceManager, diagnostic);
            DiagnosticService = new ModbusDiagnosticWcfService(ModbusService, () => settings.LoadDevices(false));
            WebLoginService = new WebLoginWcfService(new IWebApi[] { WebApi }, new IQueue[] { DataQueue });
        }

        public ManagerSettings Settings { get; }

        /// <summary>
        /// The scales' requests (reads and commands).
        /// </summary>
        public ProcessQueue ModbusQueue { get; }

        /// <summary>
        /// The samples and connects of the scales and the devices to synchronize, for the GUI and the cloud.
        /// </summary>
        public ProcessQueue DataQueue { get; }

        public ModbusSourceManager SourceManager { get; }

        public WebApi WebApi { get; }

        public ModbusWcfService ModbusService { get; }

        public ModbusDiagnosticWcfService DiagnosticService { get; }

        public WebLoginWcfService WebLoginService { get; }

        private readonly ManagerEventsToQueue eventsToQueue;
        private readonly WebRepository webRepository;

        protected override void OnStart(string[] args)
        {
            HostServices();
            Start();
        }

        protected override void OnStop() => End();

        /// <summary>
        /// Opens the WCF services on their named pipes for the GUI and the updater.
        /// </summary>
        public void HostServices()
        {
            Host(ModbusService, typeof(IModbusService), ServiceNetPipeBindingConstants.ModbusPipeAddress);
            Host(DiagnosticService, typeof(ICommunication), ServiceNetPipeBindingConstants.ModbusPipeDiagnosticAddress);
            Host(WebLoginService, typeof(IWebApiConnection), ServiceNetPipeBindingConstants.WebApiPipeAddress);
        }

        /// <summary>
        /// Connects the gateways' scales and logs in again with the last connection.
        /// </summary>
        public void Start()
        {
            SourceManager.Start();
            // The last login's connection logs in again, so the statistics go on to the cloud after a restart.
            if (Settings.Settings.Connection?.Login?.RefreshToken != null)
                _ = WebApi.LoginAsync(Settings.Settings.Connection);
        }

        public void End()
        {
            hosts.ForEach(h => h.Abort());
            hosts.Clear();
            SourceManager.Dispose();
            eventsToQueue.Dispose();
            webRepository.Dispose();
            ModbusQueue.Dispose();
            DataQueue.Dispose();
        }

        private void Host(object service, Type contract, string address)
        {
            var host = new ServiceHost(service);
            try
            {
                host.AddServiceEndpoint(contract, ServiceNetPipeBindingConstants.NetPipeBinding, address);
                host.Open();
                hosts.Add(host);
            }
            catch (Exception e)
            {
                logger.Error(e, $"{contract.Name} not hosted at {address}");
                host.Abort();
            }
        }
    }
}
