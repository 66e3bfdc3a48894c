/*
 * Integration tests run the collector service end to end. Each test builds a Collector: a
 * simulated Modbus gateway with two scales already weighing, plus a settings file naming both. The
 * test then either records everything the service puts on its data queue or hosts the service's
 * WCF objects on net.tcp with duplex clients. It starts the service and polls with Until until the
 * expected connects, disconnects, statistics or bird weights appear. One test adds local HTTP
 * servers to check login, device sync and statistic upload, another checks the keep-alive answer,
 * and the last parses the external configuration CSV files.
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
using Api.Common;
using Bat.Api.Client;
using Bat2ModbusScale;
using Communication.Connectivity.Modbus.LineRequest;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;
using Communication.Contract.Wcf.DataSources;
using ModbusSensors.Service;
using Newtonsoft.Json.Linq;
using ServiceCommon.ExternalConfiguration;
using ServiceCommon.ExternalConfiguration.Models;
using ServiceCommon.Wcf;
using Settings;
using Syvilin.Bat.Common.DeviceStatusInfo;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Bat.Common.Sample.Weight;
using Syvilin.Bat.Modbus.Bat2Scale;
using Syvilin.Bat.Modbus.Bat2Scale.Registers;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Types;
using Syvilin.Bat.Modbus.Common.Connectivity;
using Syvilin.Bat.Modbus.Common.Parameters;
using Syvilin.HardwareId;
using Utilities.Timer;
using Xunit;
using Flock = Syvilin.Bat.Modbus.Bat2Scale.Registers.Types.Flock;

namespace Syvilin.Tests
{
    /// <summary>
    /// The collector service (ModbusSensors.Service) as its start joins 003, 026 and 027, against the simulated BAT2
    /// gateway and the stand-in Bat API and sensors API servers, all on 127.0.0.1 and free ports. The start hosts
    /// its WCF services on named pipes, whose clients Mono can't run; the tests host the same service objects on net.tcp.
    /// The scales' timers run 100 times faster (statistics after 0.1 s, bird weights every 0.6 s).
    /// </summary>
    public class CollectorServiceTests
    {
        [Fact]
        public void ConfiguredScalesGiveConnectsStatisticsAndBirdWeightsAndAnUnpluggedScaleADisconnect()
        {
            // The Collector constructor has already started weighing on both scales with two
            // females each, so statistics can be read as soon as the service polls.
            using (var collector = new Collector())
            {
                var items = new ConcurrentQueue<object>();
                // Every queued item is kept in items, so later polls can look through the whole
                // history with OfType, including earlier connects after a later disconnect.
                collector.Service.DataQueue.AddProcessing<object>(item => { items.Enqueue(item); return true; });
                var callback = new DataCallback();
                // The service's own ModbusService object is hosted, so this duplex client receives
                // the same Connected and Disconnected callbacks a real subscriber would.
                using (var host = Host(collector.Service.ModbusService, typeof(IDataSource), out var address))
                {
                    var factory = new DuplexChannelFactory<IDataSource>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), address);
                    var channel = factory.CreateChannel();
                    try
                    {
                    // The client subscribes before Start, so the connects the start produces can
                    // already reach the callback.
                    channel.Subscribe();
                    collector.Service.Start();
                    // A 1500 g female weighed after the start differs from the 2000 and 2100 g
                    // birds of the constructor, so finding 1500 later proves a fresh read.
                    collector.Gateway[1].Weigh(1500, false);

                    // Exactly three connected infos are expected: one for the gateway and one for
                    // each of the two scales.
                    Until(() => items.OfType<SourceConnectivityInfo>().Count(i => i.Device.Connected) == 3, "the gateway and both scales connected");
                    Until(() => collector.Uids.All(uid => items.OfType<StatisticSample>().Any(s => s.SensorUid == uid)), "statistics of both scales in the queue");
                    // Uids[1] is scale 2; its females of 2000 and 2100 g average 2.05, so the
                    // queued statistic is in kilograms, compared to three decimals.
                    var statistic = items.OfType<StatisticSample>().First(s => s.SensorUid == collector.Uids[1]);
                    Assert.Equal(2.05, statistic.FemaleData.Average, 3);
                    Until(() => items.OfType<BirdWeight>().Any(b => b.SensorUid == collector.Uids[0] && b.Value == 1500), "the new bird weight read");
                    Until(() => collector.Uids.All(callback.Connects.Contains), "the scales' connects at the subscriber");

                    // Only scale 2 is unplugged, so the gateway and scale 1 stay connected and
                    // only Uids[1] must show a disconnect.
                    collector.Gateway.Unplug(2);
                    Until(() => items.OfType<SourceConnectivityInfo>().Any(i => i.Device.SensorUid == collector.Uids[1] && !i.Device.Connected), "the unplugged scale disconnected");
                    Until(() => callback.Disconnects.Contains(collector.Uids[1]), "the disconnect at the subscriber");
                    }
                    finally
                    {
                        ((ICommunicationObject)channel).Abort();
                        factory.Abort();
                    }
                }
            }
        }

        [Fact]
        public void ADroppedGatewayIsConnectedAgainAndItsScalesAreReadAgain()
        {
            using (var collector = new Collector())
            {
                var items = new ConcurrentQueue<object>();
                collector.Service.DataQueue.AddProcessing<object>(item => { items.Enqueue(item); return true; });
                collector.Service.Start();
                // Because items keeps the whole history, this check stays true once a matching
                // connectivity state has been seen.
                bool Connected(string uid, bool connected) => items.OfType<SourceConnectivityInfo>().Any(i => i.Device.SensorUid == uid && i.Device.Connected == connected);
                Until(() => Connected(collector.Uids[0], true), "scale 1 connected");

                // Dropping the gateway's connections must mark its scales disconnected, after
                // which the service must reconnect without help from the test.
                collector.Gateway.DropConnections();
                Until(() => Connected(collector.Uids[0], false), "scale 1 disconnected with its gateway");
                // Connects are counted before the reconnect, so the next wait can tell a new
                // connect from the one already in the queue.
                var connects = items.OfType<SourceConnectivityInfo>().Count(i => i.Device.SensorUid == collector.Uids[0] && i.Device.Connected);
                // The 1700 g bird is weighed after the drop, so finding it in the queue shows the
                // scale is read again over the new connection.
                collector.Gateway[1].Weigh(1700, false);
                Until(() => items.OfType<SourceConnectivityInfo>().Count(i => i.Device.SensorUid == collector.Uids[0] && i.Device.Connected) > connects, "scale 1 connected again");
                Until(() => items.OfType<BirdWeight>().Any(b => b.SensorUid == collector.Uids[0] && b.Value == 1700), "a bird weight read after the reconnect");
            }
        }

        [Fact]
        public void LoginSyncsThisPcAndTheScalesAndStatisticsReachTheSensorsApiInGrams()
        {
            var port = HeartbeatTests.FreePort();
            using (var collector = new Collector())
            using (var batApi = new BatApiServer.Server(HeartbeatTests.FreePort()))
            using (var sensorsApi = new HeartbeatServer.Server(port, collector.Folder))
            {
                batApi.Start();
                sensorsApi.Start();
                collector.Service.Start();
                // TrimEnd('/') removes the trailing slash from each server's base address before
                // it is used as an API root.
                var login = new WebApiConnectionInfo
                {
                    Login = new Login { AccessToken = "token", RefreshToken = "refresh", UserName = "user" },
                    BatApi = new System.Security.Policy.Url(batApi.BaseAddress.TrimEnd('/')),
                    SensorsApi = new System.Security.Policy.Url(sensorsApi.BaseAddress.TrimEnd('/'))
                };
                // The handler is attached before ChangeServerConnection so the logged status that
                // call leads to cannot be missed.
                var logged = new ManualResetEventSlim();
                collector.Service.WebApi.ConnectivityStatusChanged += (sender, e) => { if (e.Logged.IsLogged()) logged.Set(); };
                collector.Service.WebLoginService.ChangeServerConnection(login);
                Assert.True(logged.Wait(TimeSpan.FromSeconds(30)), "timed out waiting for the login's status");
                var devices = new DeviceApi(new Api.Common.Configuration { BasePath = batApi.BaseAddress.TrimEnd('/'), AccessToken = "token" });
                // Exists treats an ApiException as absent, so this poll keeps retrying until the
                // device for this PC's system id appears.
                Until(() => Exists(devices, HwId.SystemId), "this PC in the cloud");
                Assert.Equal(global::Bat.Api.Models.Enums.DeviceType.Terminal, devices.DeviceGet(HwId.SystemId).Type);

                var location = Guid.NewGuid();
                // Both scales are synced as Add actions, each named by its uid and sharing one new
                // location id.
                foreach (var uid in collector.Uids)
                    collector.Service.WebLoginService.SyncDevice(new DeviceNotification { Uid = uid, Name = uid, LocationId = location, Action = DeviceAction.Add });
                // The device list is loaded once and then polled, so the wait relies on the
                // service filling Guid on these same objects.
                var scales = collector.Service.Settings.LoadDevices(true).EthernetSources.Single().Devices;
                Until(() => scales.All(d => d.Guid.HasValue), "the scales' cloud ids in the settings");
                var scale = devices.DeviceGet(scales[0].Guid.Value);
                // Scale 1 must be registered as a Sensor whose parent is this PC and whose
                // location is the one synced above.
                Assert.Equal(new object[] { global::Bat.Api.Models.Enums.DeviceType.Sensor, HwId.SystemId, location }, new object[] { scale.Type, scale.ParentId, scale.LocationId });

                // A statistics read for scale address 1 is queued directly instead of waiting for
                // the service's timer.
                collector.Service.ModbusQueue.Enqueue(new ModbusReadStatisticsRequest { Address = 1 });
                // Each body the sensors API received is parsed. The first upload whose first scale
                // entry carries scale 1's cloud id is returned, or null if none does.
                JToken Upload() => sensorsApi.Statistics.Select(JObject.Parse).Select(s => s["scales"][0])
                    .FirstOrDefault(s => (Guid)s["id"] == scales[0].Guid.Value);
                Until(() => Upload() != null, "a statistic of scale 1 at the sensors API");
                // Uploads are in grams: the 2.05 kg average of 2000 and 2100 g arrives as 2050.
                Assert.Equal(2050, (int)Upload()["flock"]["females"]["stats"][0]["average"]);
            }
        }

        [Fact]
        public void CheckIsAliveIsFalseOnlyAfterFourHoursWithoutPublishingWhileGatewaysAreConfigured()
        {
            using (var collector = new Collector())
            {
                collector.Service.Start();
                var callback = new AliveCallback();
                using (var host = Host(collector.Service.DiagnosticService, typeof(ICommunication), out var address))
                {
                    var factory = new DuplexChannelFactory<ICommunication>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), address);
                    var channel = factory.CreateChannel();
                    channel.Subscribe();
                    // LastAction is declared on the generic base callback type and is set by
                    // reflection on ModbusService to fake the time of the last publish.
                    var lastAction = typeof(BaseDataSourceCallback<IDataSourceCallback>).GetProperty(nameof(BaseDataSourceCallback<IDataSourceCallback>.LastAction));
                    // Alive sends CheckIsAlive and waits until one more answer has reached the
                    // callback, then returns the newest answer.
                    bool Alive()
                    {
                        var before = callback.Answers.Count;
                        channel.CheckIsAlive();
                        Until(() => callback.Answers.Count > before, "an IsAliveResponse");
                        return callback.Answers.Last();
                    }

                    Assert.True(Alive());
                    // With the service ended, the answer depends on LastAction: 3.9 hours ago
                    // still counts as alive, 4.1 hours ago does not.
                    collector.Service.End();
                    lastAction.SetValue(collector.Service.ModbusService, DateTimeOffset.Now.AddHours(-3.9));
                    Assert.True(Alive());
                    lastAction.SetValue(collector.Service.ModbusService, DateTimeOffset.Now.AddHours(-4.1));
                    Assert.False(Alive());
                    // Clearing the Ethernet sources leaves no gateway configured, and the answer
                    // turns true again despite the 4.1-hour-old LastAction.
                    collector.Service.Settings.LoadDevices(false).EthernetSources.Clear();
                    Assert.True(Alive());
                    ((ICommunicationObject)channel).Abort();
                    factory.Abort();
                }
            }
        }

        [Fact]
        public void ExternalConfigurationGivesRegisterValuesACommandAndClampedGrowthCurves()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                var settings = Path.Combine(folder, "settings.csv");
                // The lines cover a known register with a value, the line "Start;3", a line with
                // no separator, and a register that is not in the parameter list.
                File.WriteAllLines(settings, new[] { "MBREG_CONFIG_FILTER;12", "MBREG_CONFIG_UNITS;1", "Start;3", "alone", "MBREG_CONFIG_FLOCK;9" });
                var parameters = new[] { ExternalConfigurationRegisters.MBREG_CONFIG_FILTER, ExternalConfigurationRegisters.MBREG_CONFIG_UNITS, ExternalConfigurationRegisters.WEIGHING_COMMAND, ExternalConfigurationRegisters.MBREG_CONFIG_AUTOMODE }
                    .Select(r => new Parameter { Name = r }).ToList();
                // Fields are split on ';' and ',' is the decimal separator, as in 12,5 below.
                new ConfigurationCsvParser(settings, ';', ",").Parse(parameters);
                // WEIGHING_COMMAND takes "Start_3" from the line "Start;3". "alone" and the FLOCK
                // line give nothing, and AUTOMODE, having no line, stays null.
                Assert.Equal(new[] { "12", "1", "Start_3", null }, parameters.Select(p => p.Value));

                var curves = Path.Combine(folder, "curves.csv");
                // A header row, then day;male;female rows. Day 7 has an empty female cell, and the
                // rows come in day order 1, 7, 3, 14.
                File.WriteAllLines(curves, new[] { "day;male;female", "1;12,5;40", "7;200;", "3;150;150", "14;70000;450,5" });
                var parsed = new ConfigurationCsvParser(curves, ';', ",").ParseCurves();
                // For males, 12,5 is raised to 30 and 70000 lowered to 65535. Day 3 follows day 7
                // and is dropped, leaving days 1, 7 and 14.
                Assert.Equal(new[] { "1:30", "7:200", "14:65535" }, parsed.Male.Points.Select(p => $"{p.X}:{p.Y.Value}"));
                // For females, the empty day 7 cell gives no point, so day 3 follows day 1 and is
                // kept, and 450,5 keeps its fraction.
                Assert.Equal(new[] { "1:40", "3:150", "14:450.5" }, parsed.Female.Points.Select(p => $"{p.X}:{p.Y.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}"));
                // The constructor itself throws for a missing file, before any parse method is
                // called.
                Assert.Throws<FileNotFoundException>(() => new ConfigurationCsvParser(Path.Combine(folder, "none.csv"), ';', ","));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A gateway with the weighing scales 1 and 2 (two female birds of 2000 and 2100 g on each), the service's
        /// settings file in a temporary folder naming both, and the service made on it (not started).
        /// </summary>
        private sealed class Collector : IDisposable
        {
            public Collector()
            {
                // The gateway's actual listening port is read back through Gateway.Port and used
                // both for the direct master and in the settings.
                Gateway = new Gateway(IPAddress.Loopback, 0, 0, Framing.Rtu, new Scale(1), new Scale(2));
                Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(Folder);
                var address = $"127.0.0.1:{Gateway.Port}";
                Uids = new[] { address + "-1", address + "-2" };
                using (var source = new EthernetSource { Address = "127.0.0.1", PortNumber = Gateway.Port })
                {
                    // A separate master, with a 500 ms reply delay and one repetition, prepares
                    // each scale directly before the service exists.
                    var master = new Bat2ModbusMaster(source, new CommunicationParameters { ReplyDelay = 500, Repetitions = 1 });
                    foreach (byte scale in new[] { 1, 2 })
                    {
                        IBat2ModbusRegisterRw rw = null;
                        Assert.True(master.IsScaleConnected(scale, ref rw));
                        var flock = new Flock { Number = 2, Title = "BROILER", UseCurves = 0, UseBothGenders = 1, WeighFromHour = 6, WeighTillHour = 18 };
                        // The flock, the weighing parameters and Start must all succeed; && stops
                        // at the first failure.
                        Assert.True(rw.WriteFlock(flock) && rw.WriteWeighingParams(flock, new WeighingParameters()) && rw.Start());
                        // Two females per scale, 2000 and 2100 g, give the 2.05 kg average the
                        // tests expect.
                        Gateway[scale].Weigh(2000, false);
                        Gateway[scale].Weigh(2100, false);
                    }
                }

                // The settings hold one RTU source with ReplyDelay 300 and no repetitions, and one
                // Ethernet source at the gateway's address with scales 1 and 2.
                File.WriteAllText(Path.Combine(Folder, ManagerSettings.FileName), @"{
  ""Sources"": [ { ""CommunicationParameters"": { ""Protocol"": ""RTU"", ""ReplyDelay"": 300, ""Repetitions"": 0 } } ],
  ""Devices"": { ""EthernetSources"": [ { ""Address"": """ + address + @""", ""Devices"": [ { ""Address"": 1 }, { ""Address"": 2 } ] } ] }
}");
                // The timer factory makes every timer the service creates a FastTimer; the second
                // argument is passed as null.
                Service = new ModbusSensorsService(new ManagerSettings(Folder), null, () => new FastTimer());
            }

            public Gateway Gateway { get; }

            public string Folder { get; }

            public string[] Uids { get; }

            public ModbusSensorsService Service { get; }

            /// <summary>
            /// The service is ended first, then the gateway is disposed, then the folder with the
            /// settings file is deleted.
            /// </summary>
            public void Dispose()
            {
                Service.End();
                Gateway.Dispose();
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// The service's timer with its intervals shortened a hundred times.
        /// </summary>
        internal sealed class FastTimer : ITimer
        {
            private readonly System.Timers.Timer timer = new System.Timers.Timer();

            public event ElapsedEventHandler Elapsed
            {
                add => timer.Elapsed += value;
                remove => timer.Elapsed -= value;
            }

            /// <summary>
            /// The interval is stored divided by 100 and reported multiplied back. Setting 60000
            /// gives a 600 ms timer that reads back 60000, while 50 becomes 1 ms and reads back
            /// 100.
            /// </summary>
            public double Interval
            {
                get => timer.Interval * 100;
                set => timer.Interval = Math.Max(1, value / 100);
            }

            public bool AutoReset
            {
                get => timer.AutoReset;
                set => timer.AutoReset = value;
            }

            public void Start() => timer.Start();

            public void Stop() => timer.Stop();
        }

        /// <summary>
        /// Multiple concurrency without the synchronization context lets callbacks run on WCF
        /// threads while the test thread polls, which is why the queues are concurrent.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class DataCallback : IDataSourceCallback
        {
            public ConcurrentQueue<string> Connects { get; } = new ConcurrentQueue<string>();

            public ConcurrentQueue<string> Disconnects { get; } = new ConcurrentQueue<string>();

            /// <summary>
            /// Samples are ignored here; the tests read samples from the data queue instead.
            /// </summary>
            public void SampleReaded(TimeSample sample)
            {
            }

            public void Connected(SourceConnectivityInfo device) => Connects.Enqueue(device.Device.SensorUid);

            public void Disconnected(SourceConnectivityInfo device) => Disconnects.Enqueue(device.Device.SensorUid);

            public void Activated(string portId, string deviceAddress) { }

            public void Deactivated(string portId, string deviceAddress) { }

            public void ScanProgress(Syvilin.Bat.Common.Percent percent) { }

            public void DeviceConfiguration(string portId, string deviceAddress, Communication.Contract.Wcf.DataContracts.Device.Configuration.DeviceConfiguration configuration) { }

            public void DeviceNameRead(string portId, string deviceAddress, string name) { }

            public void DeviceVersion(string portId, string deviceAddress, Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums.DeviceVersion version) { }
        }

        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class AliveCallback : ICommunicationCallback
        {
            public List<bool> Answers { get; } = new List<bool>();

            /// <summary>
            /// Answers are added under a lock because replies can arrive on WCF threads while Alive
            /// reads the list.
            /// </summary>
            public void IsAliveResponse(bool isAlive)
            {
                lock (Answers)
                    Answers.Add(isAlive);
            }
        }

        /// <summary>
        /// Hosts the given service instance without security on a free loopback port, with the
        /// contract name as the path. The caller disposes the returned host.
        /// </summary>
        private static ServiceHost Host(object service, Type contract, out string address)
        {
            address = $"net.tcp://127.0.0.1:{HeartbeatTests.FreePort()}/{contract.Name}";
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        /// <summary>
        /// A status other than 200, or any ApiException, counts as not found.
        /// </summary>
        private static bool Exists(DeviceApi devices, Guid id)
        {
            try
            {
                return devices.DeviceGetWithHttpInfo(id).StatusCode == 200;
            }
            catch (ApiException)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls every 50 ms for up to 30 s, then asserts the condition once more, so a condition
        /// that becomes true at the deadline still passes and a failure names what was awaited.
        /// </summary>
        internal static void Until(Func<bool> condition, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(50);
            Assert.True(condition(), "timed out waiting for " + what);
        }
    }
}
