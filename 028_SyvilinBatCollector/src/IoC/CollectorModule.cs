using System;
using Autofac;
using Communication.Contract.Wcf.BindingConstants;
using ModbusSensors.Service;
using ServiceCommon.Logger;
using Settings;
using Settings.Core;
using Syvilin.Bat.Collector.Helpers;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Repository.Sensor;
using Syvilin.Bat.Collector.Service_References;
using Syvilin.Bat.Collector.Service_References.Modbus;
using Syvilin.Bat.Collector.Service_References.Watchers;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Bat.Collector.ViewModels.Cloud;
using Syvilin.Bat.Collector.ViewModels.Dialogs;
using Syvilin.Bat.Collector.ViewModels.Feedback;
using Syvilin.Bat.Collector.ViewModels.Home;
using Syvilin.Bat.Collector.ViewModels.Sensor;
using Syvilin.Bat.Collector.ViewModels.Services;
using Utilities.Timer;

namespace Syvilin.Bat.Collector.IoC
{
    /// <summary>
    /// The parts the GUI's start joins: the settings, the devices, the service's clients and its watcher (started
    /// with the container), and the pages' view models, each page one instance (the locator hands them their
    /// arguments on the first resolve).
    /// </summary>
    public class CollectorModule : Module
    {
        public ManagerSettings Settings { get; set; }

        /// <summary>
        /// This program's diagnostics (its log), by default on the service's logger setup.
        /// </summary>
        public IDiagnostic Diagnostic { get; set; }

        public string ModbusAddress { get; set; } = ServiceNetPipeBindingConstants.ModbusPipeAddress;

        public string WebApiAddress { get; set; } = ServiceNetPipeBindingConstants.WebApiPipeAddress;

        public Func<ITimer> TimerFactory { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            // These lambdas read the module's properties at first resolve, not at Load. A null
            // property falls back to a default.
            builder.Register(c => Settings ?? new ManagerSettings()).SingleInstance();
            builder.Register(c => new SystemInfo()).SingleInstance();
            // By default, logs under the collector's own name.
            builder.Register(c => Diagnostic ?? new DiagnosticSetup(new ServiceLogger("Syvilin.Bat.Collector"))).As<IDiagnostic>().SingleInstance();
            builder.RegisterType<DiagnosticSettingsManager>().As<IDiagnosticSettingsManager>().SingleInstance();

            // One DeviceWpfService instance serves all three interfaces.
            builder.RegisterType<DeviceWpfService>().As<IHardwareDevices, ISensorDataRepository, ISensorsWatcher>().SingleInstance();
            // Registered AsSelf as well, because the watcher asks for the concrete class.
            builder.Register(c => new ModbusConnectionCommands(c.Resolve<IHardwareDevices>(), ModbusAddress)).AsSelf().As<IModbusCommands>().SingleInstance();
            builder.Register(c => new WebApiCommands(WebApiAddress)).AsSelf().As<IWebApiCommands>().SingleInstance();
            builder.RegisterType<ModbusServiceViewModel>().SingleInstance();
            // Not a single instance, so each resolve creates a new controller.
            builder.RegisterType<SystemServiceController>().As<ISystemServiceController>();
            // AutoActivate creates the watcher during Build. TimerFactory is passed as it stands,
            // which is null when it was never set.
            builder.Register(c => new ModbusServiceWatcher(c.Resolve<ModbusServiceViewModel>(), c.Resolve<ISystemServiceController>(),
                c.Resolve<ModbusConnectionCommands>(), c.Resolve<WebApiCommands>(), TimerFactory)).SingleInstance().AutoActivate();

            builder.RegisterType<ServicesManagerViewModel>().SingleInstance();
            builder.RegisterType<HomeViewModel>().SingleInstance();
            builder.RegisterType<HomeBarMenuViewModel>().SingleInstance();
            builder.RegisterType<SensorsViewModel>().SingleInstance();
            builder.RegisterType<SensorFilterViewModel>().SingleInstance();
            builder.RegisterType<SensorsBarMenuViewModel>().SingleInstance();
            builder.RegisterType<CloudViewModel>().SingleInstance();
            builder.RegisterType<CloudBarMenuViewModel>().SingleInstance();
            // "timerFactory" must match the constructor argument's name. An unmatched name would
            // be ignored.
            builder.RegisterType<CloudConnectionViewModel>().WithParameter("timerFactory", TimerFactory).SingleInstance();
            builder.RegisterType<ViewModels.Cloud.Settings.ApplicationSettingsViewModel>().SingleInstance();
            builder.RegisterType<FeedbackViewModel>().SingleInstance();
            builder.RegisterType<AboutDialogViewModel>().SingleInstance();
        }
    }
}
