/*
 * Drives the collector GUI's view models against a ModbusSensorsService that reads a simulated
 * Modbus gateway in the same process. Gui builds the gateway with scales 1 to 3 and primes scale 1
 * with a flock and two weighings. It then writes the service's settings file, hosts the service's
 * Modbus and web-API WCF services on free net.tcp ports, and builds the static container with
 * CollectorModule pointed at those addresses, all in one settings folder. Tests resolve view
 * models with the named arguments a page would pass, start the service and the clients themselves,
 * and wait with CollectorServiceTests.Until because changes reach the view models asynchronously.
 * StartWithCloud adds a local cloud API server and logs the service in to it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Timers;
using Autofac;
using Bat2ModbusScale;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataSources;
using Communication.Contract.Wcf.WebApi;
using ModbusSensors.Service;
using Settings;
using Settings.Core;
using Syvilin.Bat.Collector.IoC;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Repository.Sensor;
using Syvilin.Bat.Collector.Service_References;
using Syvilin.Bat.Collector.Service_References.Modbus;
using Syvilin.Bat.Collector.Service_References.Watchers;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Bat.Collector.ViewModels.Sensor;
using Syvilin.Bat.Collector.ViewModels.Sensor.Add;
using Syvilin.Bat.Collector.ViewModels.Services;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Common.Sample.Weight;
using Syvilin.Bat.Modbus.Bat2Scale;
using Syvilin.Bat.Modbus.Bat2Scale.Registers;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Types;
using Syvilin.Bat.Modbus.Common.Connectivity;
using Syvilin.Bat.Modbus.Common.Parameters;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;
using Utilities.Timer;
using Xunit;
using GuiStatistic = Syvilin.Bat.Collector.Models.StatisticSample;

namespace Syvilin.Tests
{
    /// <summary>
    /// The collector's GUI (028) on the parts its start joins (CollectorModule in the container), against the collector
    /// service on the simulated BAT2 gateway; the service's Modbus and cloud WCF services are hosted on net.tcp (named pipes
    /// can't be reached under Mono) and the GUI's clients are pointed there. The views and the locator need WPF (not under Mono): the view models are resolved with
    /// the arguments the locator gives them. The service watcher watches the stand-in Service Control Manager.
    /// </summary>
    public class CollectorGuiTests
    {
        [Fact]
        public void SensorsPageFillsWithTheServicesScalesAndSamplesAndLosesAnUnpluggedScale()
        {
            using (var gui = new Gui())
            {
                var modbus = ContainerLocator.Resolve<ModbusConnectionCommands>();
                // Counts the calls of showDetailAction, so that selecting a sensor can be shown to
                // open the detail exactly once.
                var details = 0;
                var sensors = ContainerLocator.Resolve<SensorsViewModel>(new Dictionary<string, object>
                {
                    { "model", Page("Sensors") },
                    { "repository", ContainerLocator.Resolve<ISensorDataRepository>() },
                    { "showDetailAction", (Action)(() => details++) },
                    { "filterVm", ContainerLocator.Resolve<SensorFilterViewModel>() }
                });

                // The client connects before the service starts. The GUI is therefore subscribed
                // when the scale connects, the opposite order to the watcher test.
                Assert.True(modbus.Connect(modbus.Address));
                // A third weighing of 1500 g joins the 2000 and 2100 g that Gui already made on
                // scale 1.
                gui.Gateway[1].Weigh(1500, false);
                gui.Service.Start();

                CollectorServiceTests.Until(() => sensors.ConnectedSensors.Any(s => s.Uid == gui.Uid), "the scale connected");
                var scale = sensors.FilteredSensors.OfType<Bat2ModbusSensorViewModel>().Single(s => s.Uid == gui.Uid);
                CollectorServiceTests.Until(() => scale.State == SensorState.Active, "the scale active at the service");
                // The scale is identified by its gateway and Modbus address 1, and must be both
                // active at the service and connected.
                Assert.Equal(new object[] { gui.GatewayAddress, 1, SensorState.Active, SensorConnection.Connected },
                    new object[] { scale.Gateway, scale.Address, scale.State, scale.Connection });
                CollectorServiceTests.Until(() => scale.DaySamples.Any(d => d.Sample is GuiStatistic), "the day's statistics");
                var statistic = (GuiStatistic)scale.DaySamples.First(d => d.Sample is GuiStatistic).Sample;
                // Female value 1867 is the rounded average of the three weighings: (2000 + 2100 +
                // 1500) / 3 = 1866.67. Male is 0 and the undefined value is null.
                Assert.Equal(new int?[] { 1867, 0, null }, new[] { statistic.FemaleValue, statistic.MaleValue, statistic.UndefinedValue });
                // Besides the day statistic, the single 1500 g weighing shows up as a BirdWeight
                // among the hour samples.
                CollectorServiceTests.Until(() => scale.HourSamples.Any(d => d.Sample is BirdWeight && d.Sample.Value == 1500), "the bird weight");

                // The only sensor is a scale, so a CO2 type filter empties the list. Resetting the
                // filter brings the scale back before it is selected.
                sensors.Filter.Type = SensorType.Co2;
                Assert.Empty(sensors.FilteredSensors);
                sensors.Filter.ResetFilterCommand.Execute(null);
                // Setting SelectedSensor is what calls showDetailAction.
                sensors.SelectedSensor = scale;
                Assert.Equal(1, details);

                // Removing scale 1 from the gateway makes the service lose it on its next
                // fast-timer read. The GUI first marks the scale inactive and then drops it from
                // ConnectedSensors.
                gui.Gateway.Unplug(1);
                CollectorServiceTests.Until(() => scale.Connection == SensorConnection.Inactive, "the scale disconnected");
                CollectorServiceTests.Until(() => !sensors.ConnectedSensors.Any(), "no connected scale left");
            }
        }

        [Fact]
        public void DetailShowsTheLatestSampleOfEachPeriodWithinTheFilteredDays()
        {
            // DeviceWpfService is fed directly, without the service or WCF, to test how it groups
            // samples by period.
            var devices = new DeviceWpfService();
            // Uses the machine's current offset, so the samples sit at local 10:00 and later on
            // that day.
            var monday = new DateTimeOffset(2024, 3, 4, 10, 0, 0, DateTimeOffset.Now.Offset);
            devices.ConnectDevice(Syvilin.Bat.Common.DeviceType.Scale, "gw:502", "gw:502-3");
            // The samples are kept per period, latest first. The hour from 10:00 holds 100, 110 at
            // 10:30 and 105 at 10:10, and keeps 110 even though 105 arrived last. This gives hours
            // 130, 120, 110; days 130 and 120 (15:00 of the first day); and one week, 130.
            foreach (var (time, weight) in new[] { (monday, 100), (monday.AddMinutes(30), 110), (monday.AddHours(5), 120), (monday.AddDays(2), 130), (monday.AddMinutes(10), 105) })
                devices.SampleRead(new BirdWeight(weight, time) { SensorUid = "gw:502-3" });
            var sensor = devices.GetSensors().Single();
            Assert.Equal(new double[] { 130, 120, 110 }, sensor.HourSamples.Select(d => d.Sample.Value));
            Assert.Equal(new double[] { 130, 120 }, sensor.DaySamples.Select(d => d.Sample.Value));
            Assert.Equal(new double[] { 130 }, sensor.WeekSamples.Select(d => d.Sample.Value));

            // Starts with both bounds at now. The detail then widens them to the first and last
            // sample day, which is why FilterIsChanged stays false.
            var filter = new SensorDetailFilterViewModel(DateTimeOffset.Now, DateTimeOffset.Now);
            var detail = new SensorDetailViewModel(Page("Sensors"), sensor, filter);
            // Hour period over both days: the three hourly values 130, 120 and 110.
            CollectorServiceTests.Until(() => detail.FilteredData.Count == 3, "the hours of both days");
            Assert.Equal(new[] { monday.Date, monday.AddDays(2).Date }, new[] { filter.FilterFrom.Value.Date, filter.FilterTo.Value.Date });
            Assert.False(filter.FilterIsChanged);

            // Day period leaves one sample per day, 130 and 120, and counts as a change from the
            // defaults.
            filter.Period = DataPeriod.Day;
            CollectorServiceTests.Until(() => detail.FilteredData.Count == 2, "one sample a day");
            Assert.True(filter.FilterIsChanged);
            // Moving From to the day after the first sample leaves only the last day's 130.
            filter.FilterFrom = monday.AddDays(1).DateTime;
            CollectorServiceTests.Until(() => detail.FilteredData.Count == 1, "the last day only");
            Assert.Equal(130, detail.FilteredData.Single().Sample.Value);

            // Reset restores both the Hour period and the full date range, so the three hourly
            // values return.
            filter.ResetFilterCommand.Execute(null);
            CollectorServiceTests.Until(() => detail.FilteredData.Count == 3, "the hours of both days again");
            Assert.Equal(DataPeriod.Hour, filter.Period);
        }

        [Fact]
        public void WatcherSeesTheStandInServiceStartAndStopAndConnectsAndDisconnectsTheClients()
        {
            // A unique folder for SYVILIN_STANDINS_DIR, deleted in finally together with what was
            // installed there.
            var standins = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", standins);
            try
            {
                // CodeBase is a file URI, and LocalPath turns it into the path of the assembly
                // holding ModbusSensorsService. The service is installed from that path so it can
                // be started by ModbusSensorsService.Name.
                ServiceUtil.ServiceHelper.InstallServices(new[] { new Uri(typeof(ModbusSensorsService).Assembly.CodeBase).LocalPath });
                using (var gui = new Gui())
                {
                    gui.Service.Start();
                    // The scale is connected at the service before the clients subscribe, so they learn of it by asking.
                    CollectorServiceTests.Until(() => gui.Service.SourceManager.ConnectedSources.Any(source => source.ConnectedSources.Any()), "the scale connected at the service");
                    var serviceVm = ContainerLocator.Resolve<ModbusServiceViewModel>();
                    // The manager gets its services as the named argument "services". Its
                    // IsAnyServiceRunning and ServiceRunningChanged follow serviceVm.
                    var manager = ContainerLocator.Resolve<ServicesManagerViewModel>("services", new[] { serviceVm });
                    // Records IsRunning at each ServiceRunningChanged. The end expects exactly
                    // true then false, one event per transition.
                    var told = new ConcurrentQueue<bool>();
                    manager.ServiceRunningChanged += (sender, service) => told.Enqueue(service.IsRunning);
                    var watcher = ContainerLocator.Resolve<ISensorsWatcher>();
                    // ServiceController is taken from ServiceHelper's assembly and created with
                    // the service name, so Start and Stop are called through reflection.
                    var controller = (IDisposable)Activator.CreateInstance(
                        typeof(ServiceUtil.ServiceHelper).Assembly.GetType("System.ServiceProcess.ServiceController"), ModbusSensorsService.Name);
                    var control = controller.GetType();

                    control.GetMethod("Start").Invoke(controller, null);
                    CollectorServiceTests.Until(() => serviceVm.IsRunning, "the service seen running");
                    CollectorServiceTests.Until(() => watcher.ConnectedSensors.Any(s => s.Uid == gui.Uid), "the scale connected through the Modbus client");
                    Assert.True(manager.IsAnyServiceRunning);

                    // Stopping the service must both turn the view model's IsRunning off and
                    // disconnect the watcher from the scale.
                    control.GetMethod("Stop").Invoke(controller, null);
                    CollectorServiceTests.Until(() => !serviceVm.IsRunning, "the service seen stopped");
                    CollectorServiceTests.Until(() => !watcher.ConnectedSensors.Any(), "no scale connected");
                    Assert.Equal(new[] { true, false }, told);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", null);
                Directory.Delete(standins, true);
            }
        }

        /// <summary>
        /// The feedback page's send (FeedbackDetailViewModel, refused with a toast while the service's view model says
        /// it is down) can't be built under Mono (its command's refresh touches WPF's Application): its diagnostic, the
        /// GUI's Modbus client, is driven as the page drives it.
        /// </summary>
        [Fact]
        public void FeedbackGoesThroughTheModbusClientToTheServicesDiagnostics()
        {
            using (var gui = new Gui())
            {
                // Used through the IDiagnostic interface, as the feedback page uses it.
                IDiagnostic diagnostic = ContainerLocator.Resolve<ModbusConnectionCommands>();

                // The three values travel through the Modbus WCF client to the service's
                // Diagnostic. That is ServiceDiagnostic from Gui, which queues them as one array.
                diagnostic.SendFeedback("Debian_12_English_unknown_Negative", "scale 2 is silent", true);

                // The call crosses WCF, so the test waits for the queue instead of checking it at
                // once.
                CollectorServiceTests.Until(() => gui.ServiceDiagnostic.Feedbacks.Count == 1, "the feedback at the service");
                Assert.Equal(new object[] { "Debian_12_English_unknown_Negative", "scale 2 is silent", true }, gui.ServiceDiagnostic.Feedbacks.Single());
            }
        }

        /// <summary>
        /// The add-sensor page scans the gateway for scales 2 and 4 (4 has none), adds scale 2 at a location: the service
        /// reads it and keeps it in the settings, the Bat API has it at that location.
        /// </summary>
        [Fact]
        public void AddingAScannedScaleActivatesItAtTheServiceAndCreatesItInTheCloudAtTheChosenLocation()
        {
            // StartWithCloud has already started the service, connected both clients and logged
            // in, so this test connects nothing itself.
            using (var gui = new Gui())
            using (var batApi = gui.StartWithCloud())
            {
                var sensors = Sensors();
                var add = Add(gui);
                var closed = 0;
                // The wizard's close action counts its calls. FinishCommand must close the wizard
                // exactly once.
                var wizard = new SensorAddWizardViewModel(Page("Sensors"), () => closed++, add, sensors, new SensorValidator(sensors));
                // The gateway holds scales 1 to 3 and the settings list only scale 1, so scale 2
                // is new to the service.
                var uid = gui.GatewayAddress + "-2";

                // Addresses is comma-separated text. Address 4 has no scale on the gateway, so the
                // scan reports it in ScanError and still offers scale 2.
                add.Addresses = "2, 4";
                add.ScanCommand.Execute(null);
                // The scan's progress Value reaches 100 when it has finished.
                CollectorServiceTests.Until(() => add.Value == 100, "the scan's end");
                Assert.Equal($"No scale found at 4 of {gui.GatewayAddress}.", add.ScanError);
                add.SelectedSensor = add.AvailableSensors.Single(s => s.Uid == uid);
                var location = Guid.NewGuid();
                // global:: is needed because inside this namespace Bat would resolve to the
                // Syvilin.Bat namespace.
                add.SelectedLocation = new global::Bat.Api.Models.Location { Id = location };
                wizard.FinishCommand.Execute(null);

                Assert.Equal(1, closed);
                CollectorServiceTests.Until(() => add.SelectedSensor.State == SensorState.Active, "scale 2 active");
                // The weighing is made only after scale 2 is active, so its 1600 g can only reach
                // the GUI through the service reading the new scale.
                gui.Gateway[2].Weigh(1600, false);
                CollectorServiceTests.Until(() => add.SelectedSensor.HourSamples.Any(d => d.Sample.Value == 1600), "scale 2 read");
                // A fresh ManagerSettings reads the file as saved. The added scale is appended
                // after scale 1, so it is Last.
                var scale = new ManagerSettings(gui.Folder).LoadDevices(false).EthernetSources.Single().Devices.Last();
                Assert.Equal(2, scale.Address);
                // The cloud id is written to the settings later and asynchronously, so the test
                // polls a fresh read.
                CollectorServiceTests.Until(() => new ManagerSettings(gui.Folder).LoadDevices(false).EthernetSources.Single().Devices.Last().Guid.HasValue, "scale 2's cloud id");
                var device = Devices(batApi).DeviceGet(new ManagerSettings(gui.Folder).LoadDevices(false).EthernetSources.Single().Devices.Last().Guid.Value);
                // In the cloud the scale is named "2", its Modbus address, and sits at the
                // location chosen on the page.
                Assert.Equal(new object[] { "2", location }, new object[] { device.Name, device.LocationId });
                // A second service on the same settings, with no diagnostic and never hosted over
                // WCF. Starting it shows that the saved settings alone make scale 2 active on a
                // fresh start.
                var restarted = new ModbusSensorsService(new ManagerSettings(gui.Folder), null, () => new CollectorServiceTests.FastTimer());
                restarted.Start();
                Assert.Contains(restarted.SourceManager.Find(gui.GatewayAddress, 2), restarted.SourceManager.ConnectedSources.OfType<Communication.Connectivity.Modbus.IModbusConnectivitySource>().Single().ActiveSources);
                restarted.End();
            }
        }

        /// <summary>
        /// The edit page renames scale 1: the simulated scale has the name, and the GUI reads it back from the service.
        /// </summary>
        [Fact]
        public void RenamingAScaleWritesTheNameToTheScale()
        {
            using (var gui = new Gui())
            {
                var sensors = Sensors();
                var modbus = ContainerLocator.Resolve<ModbusConnectionCommands>();
                Assert.True(modbus.Connect(modbus.Address));
                gui.Service.Start();
                CollectorServiceTests.Until(() => sensors.Sensors.Any(s => s.Uid == gui.Uid && s.State == SensorState.Active), "scale 1 active");
                // The cast holds because the scale was connected through the Modbus service, which
                // gives a Bat2ModbusSensorViewModel.
                var scale = (Bat2ModbusSensorViewModel)sensors.Sensors.Single(s => s.Uid == gui.Uid);
                sensors.SelectedSensor = scale;
                // The edit page is resolved after SelectedSensor is set, with the same
                // SensorsViewModel as sensorsVm.
                var edit = Edit(sensors);
                // Waits until the GUI has read the scale's firmware version before editing.
                CollectorServiceTests.Until(() => scale.Version == Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums.DeviceVersion.V153, "the scale's version");

                edit.Name = "22";
                edit.SaveCommand.Execute(null);

                // "22" passes SensorValidator, so SaveCommand goes ahead.
                Assert.False(edit.IsValidationError);
                // ScaleName reads the name over its own Modbus connection, so this checks the
                // scale itself, not the service.
                CollectorServiceTests.Until(() => ScaleName(gui) == "22", "the name at the scale");
                // The GUI's copy is overwritten with "1", so that the read-back below can only get
                // "22" from the scale.
                scale.Name = "1";
                // GetDeviceNameCommand returns a delegate taking the gateway address and Modbus
                // address, and true means the request was sent.
                Assert.True(modbus.GetDeviceNameCommand()(gui.GatewayAddress, 1));
                CollectorServiceTests.Until(() => scale.Name == "22", "the name read back");
            }
        }

        /// <summary>
        /// The edit page removes scale 1, known in the cloud: the service stops reading it and leaves it out of the
        /// settings, the Bat API no longer has it, the GUI neither. A scan of its address offers it again.
        /// </summary>
        [Fact]
        public void DeletingAScaleDeactivatesItAtTheServiceAndDeletesItInTheCloud()
        {
            using (var gui = new Gui())
            using (var batApi = gui.StartWithCloud())
            {
                var sensors = Sensors();
                CollectorServiceTests.Until(() => sensors.Sensors.Any(s => s.Uid == gui.Uid && s.State == SensorState.Active), "scale 1 active");
                // A SyncDevice Add puts scale 1 in the cloud at a random location, and the service
                // stores the cloud id in the settings.
                Assert.True(ContainerLocator.Resolve<WebApiCommands>().SyncDevice(new Communication.Contract.Wcf.DataContracts.Device.DeviceNotification { Uid = gui.Uid, Name = "1", LocationId = Guid.NewGuid(), Action = Communication.Contract.Wcf.DataContracts.Device.DeviceAction.Add }));
                CollectorServiceTests.Until(() => new ManagerSettings(gui.Folder).LoadDevices(false).EthernetSources.Single().Devices.Single().Guid.HasValue, "scale 1's cloud id");
                var id = new ManagerSettings(gui.Folder).LoadDevices(false).EthernetSources.Single().Devices.Single().Guid.Value;
                var scale = sensors.Sensors.Single(s => s.Uid == gui.Uid);
                sensors.SelectedSensor = scale;

                // The settings, the service's active sources and the GUI list are checked right
                // after DeleteCommand without waiting. The cloud deletion is polled for.
                Edit(sensors).DeleteCommand.Execute(null);

                Assert.Empty(new ManagerSettings(gui.Folder).LoadDevices(false).EthernetSources.Single().Devices);
                Assert.Empty(gui.Service.SourceManager.ConnectedSources.OfType<Communication.Connectivity.Modbus.IModbusConnectivitySource>().Single().ActiveSources);
                Assert.DoesNotContain(scale, sensors.Sensors);
                CollectorServiceTests.Until(() => !Exists(batApi, id), "scale 1 gone from the cloud");

                // After the deletion, a scan of address 1 offers scale 1 again without an error.
                var add = Add(gui);
                add.Addresses = "1";
                add.ScanCommand.Execute(null);
                CollectorServiceTests.Until(() => add.Value == 100, "the scan's end");
                Assert.Null(add.ScanError);
                Assert.Contains(add.AvailableSensors, s => s.Uid == gui.Uid);
            }
        }

        /// <summary>
        /// The sensors page as the tests need it, with a detail action that does nothing.
        /// </summary>
        private static SensorsViewModel Sensors() => ContainerLocator.Resolve<SensorsViewModel>(new Dictionary<string, object>
        {
            { "model", Page("Sensors") },
            { "repository", ContainerLocator.Resolve<ISensorDataRepository>() },
            { "showDetailAction", (Action)(() => { }) },
            { "filterVm", ContainerLocator.Resolve<SensorFilterViewModel>() }
        });

        /// <summary>
        /// The add page, opened once the GUI knows the gateway (the page scans the first one it knows).
        /// </summary>
        private static AddSensorViewModel Add(Gui gui)
        {
            // Waits until the watcher knows the gateway; before that the page would have no
            // gateway to scan.
            CollectorServiceTests.Until(() => ContainerLocator.Resolve<ISensorsWatcher>().Sources.Any(s => s.Address == gui.GatewayAddress), "the gateway at the GUI");
            return ContainerLocator.Resolve<AddSensorViewModel>(new Dictionary<string, object>
            {
                { "modbusCommands", ContainerLocator.Resolve<IModbusCommands>() },
                { "sensors", ContainerLocator.Resolve<ISensorsWatcher>() },
                { "uidMappings", new Dictionary<string, string>() }
            });
        }

        /// <summary>
        /// The edit page with no-op close and menu actions, working on the given sensors page and
        /// its selected sensor.
        /// </summary>
        private static SensorEditViewModel Edit(SensorsViewModel sensors) => ContainerLocator.Resolve<SensorEditViewModel>(new Dictionary<string, object>
        {
            { "closeAction", (Action)(() => { }) },
            { "goToSectionMenuAction", (Action)(() => { }) },
            { "sensorsVm", sensors },
            { "validator", new SensorValidator(sensors) },
            { "deviceCommands", ContainerLocator.Resolve<IModbusCommands>() },
            { "repository", ContainerLocator.Resolve<ISensorDataRepository>() }
        });

        /// <summary>
        /// A cloud API client with the base address trimmed of its trailing slash and the same
        /// token that StartWithCloud logs the service in with.
        /// </summary>
        private static global::Bat.Api.Client.DeviceApi Devices(BatApiServer.Server batApi) =>
            new global::Bat.Api.Client.DeviceApi(new Api.Common.Configuration { BasePath = batApi.BaseAddress.TrimEnd('/'), AccessToken = "token" });

        /// <summary>
        /// True when the cloud server returns the device. An ApiException from DeviceGet, such as
        /// for an unknown id, counts as absent.
        /// </summary>
        private static bool Exists(BatApiServer.Server batApi, Guid id)
        {
            try
            {
                return Devices(batApi).DeviceGet(id) != null;
            }
            catch (Api.Common.ApiException)
            {
                return false;
            }
        }

        private static string ScaleName(Gui gui)
        {
            // Opens its own connection to the gateway on loopback, apart from the service's
            // connection.
            using (var source = new EthernetSource { Address = "127.0.0.1", PortNumber = gui.Gateway.Port })
            {
                IBat2ModbusRegisterRw rw = null;
                // IsScaleConnected fills rw through the ref argument when scale 1 answers, with a
                // 500 ms reply delay and one repetition.
                new Bat2ModbusMaster(source, new CommunicationParameters { ReplyDelay = 500, Repetitions = 1 }).IsScaleConnected(1, ref rw);
                // Null when the scale does not answer or the name read fails. Otherwise the name
                // is trimmed of the spaces that pad it.
                return rw != null && rw.ReadDeviceName() ? rw.ScaleName.Trim() : null;
            }
        }

        /// <summary>
        /// The page model a view model gets as "model", with the title and a localhost URI built
        /// from it.
        /// </summary>
        private static PageModel Page(string title) =>
            new PageModel { DefaultDetail = new PageViewModel.NavigationPage { Title = title, Source = new Uri("http://localhost/" + title) } };

        /// <summary>
        /// A gateway with the weighing scale 1 (females of 2000 and 2100 g; the tests may weigh more), the service on it (not started) with its
        /// Modbus WCF service on net.tcp, and the GUI's container on the same settings with its client pointed there.
        /// </summary>
        private sealed class Gui : IDisposable
        {
            /// <summary>
            /// Hosts the service's Modbus WCF service; Dispose aborts it.
            /// </summary>
            private readonly ServiceHost host;
            /// <summary>
            /// Hosts the service's web-API WCF service; Dispose aborts it.
            /// </summary>
            private readonly ServiceHost webHost;

            public Gui()
            {
                // Gateway.Port is read back after construction, and GatewayAddress and the
                // settings are built from it.
                Gateway = new Gateway(IPAddress.Loopback, 0, 0, Framing.Rtu, new Scale(1), new Scale(2), new Scale(3));
                Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(Folder);
                GatewayAddress = $"127.0.0.1:{Gateway.Port}";
                using (var source = new EthernetSource { Address = "127.0.0.1", PortNumber = Gateway.Port })
                {
                    IBat2ModbusRegisterRw rw = null;
                    // Primes scale 1 over a direct Modbus connection before the service exists. It
                    // writes flock 2 weighing both sexes from hour 0 to 23, writes the weighing
                    // parameters and starts weighing, so the weighings below are recorded.
                    Assert.True(new Bat2ModbusMaster(source, new CommunicationParameters { ReplyDelay = 500, Repetitions = 1 }).IsScaleConnected(1, ref rw));
                    var flock = new Flock { Number = 2, Title = "BROILER", UseCurves = 0, UseBothGenders = 1, WeighFromHour = 0, WeighTillHour = 23 };
                    Assert.True(rw.WriteFlock(flock) && rw.WriteWeighingParams(flock, new WeighingParameters()) && rw.Start());
                    Gateway[1].Weigh(2000, false);
                    Gateway[1].Weigh(2100, false);
                }

                // RTU framing, a 300 ms reply delay and no repetitions. The settings list one
                // gateway with only scale 1, so scales 2 and 3 exist only for scans.
                File.WriteAllText(Path.Combine(Folder, ManagerSettings.FileName), @"{
  ""Sources"": [ { ""CommunicationParameters"": { ""Protocol"": ""RTU"", ""ReplyDelay"": 300, ""Repetitions"": 0 } } ],
  ""Devices"": { ""EthernetSources"": [ { ""Address"": """ + GatewayAddress + @""", ""Devices"": [ { ""Address"": 1 } ] } ] }
}");
                // ServiceDiagnostic is set by its property initializer, which runs before this
                // constructor body, so the service gets the instance the tests read.
                Service = new ModbusSensorsService(new ManagerSettings(Folder), ServiceDiagnostic, () => new CollectorServiceTests.FastTimer());
                // Each WCF service gets a free port and an unsecured net.tcp binding; the GUI's
                // clients get these addresses through CollectorModule.
                var address = $"net.tcp://127.0.0.1:{HeartbeatTests.FreePort()}/Modbus";
                host = new ServiceHost(Service.ModbusService);
                host.AddServiceEndpoint(typeof(IModbusService), new NetTcpBinding(SecurityMode.None), address);
                host.Open();
                var webAddress = $"net.tcp://127.0.0.1:{HeartbeatTests.FreePort()}/WebApi";
                webHost = new ServiceHost(Service.WebLoginService);
                webHost.AddServiceEndpoint(typeof(IWebApiConnection), new NetTcpBinding(SecurityMode.None), webAddress);
                webHost.Open();

                // ContainerLocator is static, so each Gui replaces the container for everything
                // resolved after it. The GUI gets its own Diagnostic, separate from the service's.
                ContainerLocator.Build(builder => builder.RegisterModule(new CollectorModule
                {
                    Settings = new ManagerSettings(Folder),
                    Diagnostic = new Diagnostic(),
                    ModbusAddress = address,
                    WebApiAddress = webAddress,
                    TimerFactory = () => new CollectorServiceTests.FastTimer()
                }));
            }

            /// <summary>
            /// Starts the service, connects the GUI's clients and logs the service in to a Bat API stand-in.
            /// </summary>
            public BatApiServer.Server StartWithCloud()
            {
                // The cloud server runs on a free port of its own.
                var batApi = new BatApiServer.Server(HeartbeatTests.FreePort());
                batApi.Start();
                Service.Start();
                var modbus = ContainerLocator.Resolve<ModbusConnectionCommands>();
                var web = ContainerLocator.Resolve<WebApiCommands>();
                Assert.True(modbus.Connect(modbus.Address) && web.Connect(web.Address));
                // Both the main API and the sensors API point at the same local server.
                var api = new System.Security.Policy.Url(batApi.BaseAddress.TrimEnd('/'));
                var logged = new ManualResetEventSlim();
                // Subscribed before ChangeServerConnection, so the login status cannot arrive
                // unseen.
                Service.WebApi.ConnectivityStatusChanged += (sender, e) => { if (e.Logged.IsLogged()) logged.Set(); };
                web.ChangeServerConnection(new WebApiConnectionInfo
                {
                    Login = new Login { AccessToken = "token", RefreshToken = "refresh", UserName = "user" },
                    BatApi = api,
                    SensorsApi = api
                });
                // Fails after 30 seconds without a login.
                Assert.True(logged.Wait(TimeSpan.FromSeconds(30)), "timed out waiting for the login's status");
                // Logging in registers this PC, under its system id, as a device at the cloud
                // server.
                CollectorServiceTests.Until(() => Exists(batApi, Syvilin.HardwareId.HwId.SystemId), "this PC in the cloud");
                return batApi;
            }

            public Gateway Gateway { get; }

            public string GatewayAddress { get; }

            public string Uid => GatewayAddress + "-1";

            public string Folder { get; }

            public ModbusSensorsService Service { get; }

            public Diagnostic ServiceDiagnostic { get; } = new Diagnostic();

            /// <summary>
            /// The watcher stops; the GUI's WCF clients are left (Mono hangs closing a duplex channel).
            /// </summary>
            public void Dispose()
            {
                // Stops the watcher first, so it does not keep polling the hosts that are aborted
                // next.
                ContainerLocator.Resolve<ModbusServiceWatcher>().Dispose();
                host.Abort();
                webHost.Abort();
                Service.End();
                Gateway.Dispose();
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// Records every SendFeedback call, in arrival order, as an array of its three arguments;
        /// SetDebugMode does nothing.
        /// </summary>
        private sealed class Diagnostic : IDiagnostic
        {
            public ConcurrentQueue<object[]> Feedbacks { get; } = new ConcurrentQueue<object[]>();

            public void SetDebugMode(bool enable)
            {
            }

            public void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles) =>
                Feedbacks.Enqueue(new object[] { feedbackFileName, message, includeDiagnosticFiles });
        }
    }
}
