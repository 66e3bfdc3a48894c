using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Settings;
using Settings.Core.Repository;
using Syvilin.AutoUpdate;
using Syvilin.AutoUpdate.Process;
using Syvilin.Bat.Collector.Core.Service_References.ModbusConnection;
using Syvilin.Bat.Collector.Update;
using Syvilin.Bat.Collector.Update.Update;
using Syvilin.Heartbeat.Client;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The collector's updater (030) against the stand-ins: the heartbeat server, Windows Installer, the Service
    /// Control Manager (services.json in a temporary SYVILIN_STANDINS_DIR) and a service program that notes each
    /// start in service.log beside itself and, when SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS names a net.tcp address,
    /// answers the alive check there (the service's named pipe can't be reached under Mono).
    /// </summary>
    public sealed class CollectorUpdaterTests : IDisposable
    {
        private const string ServiceName = "ModbusSensorsService";
        private const string ProductName = "BAT Collector";
        private const string ProductCode = "{C0110C70-2E1D-4C1B-9A11-C0110C700001}";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProductCode;
        private const string UpdateStateKey = @"Software\Syvilin\BAT Collector";
        private const string UpdaterKey = @"Software\Syvilin\Syvilin.Bat.Collector.Update.exe";
        private static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Every instance works under its own temporary root, which Dispose removes.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "collector-updater-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string app;
        private readonly string serviceProgram;

        public CollectorUpdaterTests()
        {
            app = Path.Combine(root, "app");
            serviceProgram = Path.Combine(app, "SensorsService" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".exe");
            Directory.CreateDirectory(Path.Combine(root, "Windows"));
            // These variables are process-wide and inherited by started programs, so Dispose
            // clears them again.
            Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", Path.Combine(root, "standins"));
            Environment.SetEnvironmentVariable("windir", Path.Combine(root, "Windows"));
            // Removes the update state, the updater's ETag and the uninstall entry left by an
            // earlier run.
            RemoveRegistryKeys();
        }

        public void Dispose()
        {
            // Every process the service program noted in its log is killed, because it never ends
            // by itself.
            foreach (var pid in ServiceStarts(Path.Combine(app, "service.log")))
            {
                try
                {
                    Process.GetProcessById(pid).Kill();
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
                {
                    // It has ended.
                }
            }

            RemoveRegistryKeys();
            Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", null);
            Environment.SetEnvironmentVariable("SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS", null);
            Environment.SetEnvironmentVariable("windir", null);
            Directory.Delete(root, recursive: true);
        }

        [Fact]
        public void HeartbeatWithANewerPackageStopsTheServiceReinstallsTheCollectorAndStartsTheService()
        {
            // Must be set before the service program starts, since it reads the address only at
            // startup.
            AnswerAliveChecks();
            ProcessUtility.InstallMsi(MakePackage("1.0.0"), app);
            var service = new UpdateService(ServiceName, serviceProgram);
            service.Start();
            var updates = Directory.CreateDirectory(Path.Combine(root, "updates")).FullName;
            File.Copy(MakePackage("1.1.0"), Path.Combine(updates, "collector_1.1.0.msi"));
            var downloaded = Path.Combine(Settings.Core.AppFolders.Settings, "UpdateFile", "collector_1.1.0.msi");
            // Deleted first, so the check below proves this heartbeat downloaded the package.
            File.Delete(downloaded);

            using (var server = StartServer(updates))
            {
                Heartbeat(server, service).RunUpdateHeartbeatAsync().GetAwaiter().GetResult();

                Assert.Equal(1, server.Heartbeats);
            }

            Assert.True(File.Exists(downloaded));
            var msiexec = File.ReadAllLines(Path.Combine(root, "standins", "msiexec.log"));
            // The log holds three runs: install 1.0.0, remove by product code, and install 1.1.0
            // with exit code 0.
            Assert.Equal(3, msiexec.Length);
            Assert.Contains("/X" + ProductCode, msiexec[1]);
            Assert.Contains("collector_1.1.0.msi", msiexec[2]);
            Assert.EndsWith("-> 0", msiexec[2]);
            var installed = ProcessUtility.GetInstallApplicationProperties(ProductName);
            Assert.Equal("1.1.0", installed.DisplayVersion);
            Assert.Equal(app, installed.InstallLocation);
            var starts = ServiceStarts(Path.Combine(app, "service.log"));
            // The first process was stopped for the reinstall; only the one started after it runs.
            Assert.Equal(2, starts.Length);
            Assert.False(IsRunning(starts[0]));
            Assert.True(IsRunning(starts[1]));
            var saved = new JsonCoreEngine<HeartbeatSettings>(Path.Combine(root, "heartbeat.json")).Load();
            Assert.NotNull(saved.ETag);
            Assert.NotNull(saved.TimeStamp);
            Assert.Equal("1.1.0", saved.Heartbeat.UpdateInfo.Version);
            // Dispose removes only the temporary root, so the downloaded package is deleted here.
            File.Delete(downloaded);
        }

        [Fact]
        public void HeartbeatWithoutAnUpdateOnlySendsTheHeartbeat()
        {
            AnswerAliveChecks();
            PutServiceProgram();
            var service = new UpdateService(ServiceName, serviceProgram);
            service.Start();
            using (var server = StartServer(Directory.CreateDirectory(Path.Combine(root, "updates")).FullName))
            {
                var endpoint = server.BaseAddress.TrimEnd('/');
                // This text is appended inside the settings object, so it has to begin with a
                // comma.
                Heartbeat(server, service, $",\"Endpoints\":[{{\"Type\":\"Heartbeat\",\"Address\":\"{endpoint}\"}},{{\"Type\":\"Settings\",\"Address\":\"{endpoint}\"}}]")
                    .RunUpdateHeartbeatAsync().GetAwaiter().GetResult();

                Assert.Equal(1, server.Heartbeats);
            }

            // No installer log means the installer never ran.
            Assert.False(File.Exists(Path.Combine(root, "standins", "msiexec.log")));
            var start = Assert.Single(ServiceStarts(Path.Combine(app, "service.log")));
            Assert.True(IsRunning(start));
            Assert.NotNull(new JsonCoreEngine<HeartbeatSettings>(Path.Combine(root, "heartbeat.json")).Load().ETag);
        }

        [Fact]
        public void ServiceNotInstalledIsInstalledAndStarted()
        {
            AnswerAliveChecks();
            PutServiceProgram();

            new UpdateService(ServiceName, serviceProgram).Start();

            var registered = JArray.Parse(File.ReadAllText(Path.Combine(root, "standins", "services.json"))).Single();
            Assert.Equal(ServiceName, (string)registered["ServiceName"]);
            Assert.Equal(serviceProgram, (string)registered["Program"]);
            var start = Assert.Single(ServiceStarts(Path.Combine(app, "service.log")));
            // The registered process id has to be the one the program logged.
            Assert.Equal(start, (int)registered["ProcessId"]);
            Assert.True(IsRunning(start));
        }

        [Fact]
        public void ServiceNotAnsweringIsRestartedAtMostTwice()
        {
            // No diagnostic address: the updater asks on the service's named pipe, which Mono's WCF can't reach.
            PutServiceProgram();
            var service = new UpdateService(ServiceName, serviceProgram);

            service.Start();
            service.Start();

            var starts = ServiceStarts(Path.Combine(app, "service.log"));
            // Two Start calls on a service that never answers give three distinct processes, and
            // only the newest is still running.
            Assert.Equal(3, starts.Distinct().Count());
            Assert.False(IsRunning(starts[0]));
            Assert.False(IsRunning(starts[1]));
            Assert.True(IsRunning(starts[2]));
        }

        [Fact]
        public void AliveCheckIsAnsweredByTheServicesDiagnostics()
        {
            var address = DiagnosticAddress();
            var modbus = new ServiceCommon.Wcf.Modbus.ModbusWcfService(new Syvilin.Mqueue.ProcessQueue("Data"), null, null);
            var devices = new Settings.DeviceSettings.DeviceSettingsTree();
            var host = new ServiceHost(new ServiceCommon.Wcf.Modbus.ModbusDiagnosticWcfService(modbus, () => devices));
            host.AddServiceEndpoint(typeof(Communication.Contract.Wcf.DataSources.ICommunication), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            try
            {
                var callbacks = new DiagnosticSetup();
                var answers = new System.Collections.Concurrent.BlockingCollection<bool>();
                callbacks.IsAliveStatus += (sender, isAlive) => answers.Add(isAlive);
                using (var client = new ModbusDiagnosticWcfClient(callbacks, address))
                {
                    client.Subscribe();
                    client.CheckIsAlive();
                    // Waits up to 10 s for the callback.
                    Assert.True(answers.TryTake(out var isAlive, 10_000));
                    Assert.True(isAlive);
                    client.Unsubscribe();
                }
            }
            finally
            {
                host.Abort();
            }
        }

        [Fact]
        public void UpdaterUpdatesItselfWithTheETagAndTheNextStartRemovesTheOldCopy()
        {
            var installer = new Installer("Syvilin.Bat.Collector.Update.exe", "Syvilin.Bat.Collector.Update.Setup.exe", "Syvilin.Bat.Collector.Update.Setup.Offline.exe");
            var oldCopy = Directory.CreateDirectory(installer.UpdateFolder("old0")).FullName;
            File.WriteAllText(Path.Combine(oldCopy, "Syvilin.Bat.Collector.Update.exe"), "old updater");
            new UpdateRegistry(UpdaterKey).Update("old0");
            // The heartbeat after the update check handles the service: here it finds this test's service program.
            PutServiceProgram();
            ServiceUtil.ServiceHelper.InstallServices(new[] { serviceProgram });
            var updates = Directory.CreateDirectory(Path.Combine(root, "updates")).FullName;
            PackUpdaterSetup(Path.Combine(updates, "Update.setup.exe"));

            using (var server = StartServer(updates))
            {
                // With no argument, the updater installs the new setup, records its ETag and
                // starts the new copy with the old ETag.
                RunUpdater(server, "");

                var eTag = new UpdateRegistry(UpdaterKey).Etag;
                Assert.NotEqual("old0", eTag);
                var started = Path.Combine(installer.UpdateFolder(eTag), "started.log");
                // The new copy runs on its own, so its log is awaited. The length check skips a
                // file that has been created but not yet written.
                WaitFor(() => File.Exists(started) && File.ReadAllText(started).Length > 0);
                Assert.Equal("old0", File.ReadAllText(started).Trim());
                // The old copy stays until a later start names it.
                Assert.True(Directory.Exists(oldCopy));

                // Started with "old0", the updater removes that copy and keeps the new ETag.
                RunUpdater(server, "old0");

                Assert.False(Directory.Exists(oldCopy));
                Assert.Equal(eTag, new UpdateRegistry(UpdaterKey).Etag);
            }
        }

        private UpdateHeartbeat Heartbeat(HeartbeatServer.Server server, UpdateService service, string moreSettings = "")
        {
            var settingsFolder = Directory.CreateDirectory(Path.Combine(root, "settings")).FullName;
            File.WriteAllText(Path.Combine(settingsFolder, ManagerSettings.FileName), $"{{\"HeartbeatUrl\":\"{server.BaseAddress}\"{moreSettings}}}");
            // The installed properties are read here, so a test installs its package before making
            // the heartbeat.
            var updateProcess = new UpdateProcess(new UpdateRegistry(UpdateStateKey), ProcessUtility.GetInstallApplicationProperties(ProductName), "Syvilin.Bat.Collector");
            return new UpdateHeartbeat(new JsonCoreEngine<HeartbeatSettings>(Path.Combine(root, "heartbeat.json")),
                new ManagerSettings(settingsFolder), new Provider(), updateProcess, service);
        }

        private void AnswerAliveChecks() => Environment.SetEnvironmentVariable("SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS", DiagnosticAddress());

        /// <summary>
        /// Every call takes a new free port.
        /// </summary>
        private static string DiagnosticAddress() => $"net.tcp://127.0.0.1:{HeartbeatTests.FreePort()}/ModbusSensorsService/ModbusDiagnostic";

        /// <summary>
        /// A collector package for the Windows Installer stand-in: its Property table and the service program with the
        /// contract assemblies it hosts.
        /// </summary>
        private string MakePackage(string version)
        {
            var package = Path.Combine(root, "collector_" + version + ".msi");
            // The package is a zip: a "Property" entry of Key=Value lines, and files installed
            // under their entry names.
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("Property").Open()))
                {
                    writer.Write($"ProductCode={ProductCode}\nProductName={ProductName}\nProductVersion={version}\nManufacturer=Syvilin\n");
                }

                // The entry takes the name of this test's program file, so installing puts it at
                // serviceProgram.
                zip.CreateEntryFromFile(ServiceProgramFile(), Path.GetFileName(serviceProgram));
                zip.CreateEntryFromFile(Path.Combine(BinFolder, "Communication.Contract.Wcf.dll"), "Communication.Contract.Wcf.dll");
                zip.CreateEntryFromFile(Path.Combine(BinFolder, "Services.PublishSubscribe.dll"), "Services.PublishSubscribe.dll");
            }

            return package;
        }

        /// <summary>
        /// The service program: a ServiceBase subclass ModbusSensorsService; run with --console it notes its process
        /// id in service.log and, with SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS set, answers the alive check there.
        /// </summary>
        private string ServiceProgramFile()
        {
            var program = Path.Combine(root, "service", "SensorsService.exe");
            // Compiled once per root and reused afterwards.
            if (File.Exists(program))
            {
                return program;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(program));
            // The compiler references the assemblies from this folder, and the program loads them
            // from the same place.
            foreach (var assembly in new[] { "Communication.Contract.Wcf.dll", "Services.PublishSubscribe.dll" })
            {
                File.Copy(Path.Combine(BinFolder, assembly), Path.Combine(root, "service", assembly));
            }

            // The singleton instance is passed to ServiceHost, so InstanceContextMode.Single is
            // required. The start is logged only after the endpoint is open. The infinite sleep
            // keeps the process alive until Dispose kills it.
            Compile(program, new[] { "System.dll", "System.ServiceProcess.dll", "System.ServiceModel.dll", Path.Combine(root, "service", "Communication.Contract.Wcf.dll"), Path.Combine(root, "service", "Services.PublishSubscribe.dll") }, @"
using System; using System.IO; using System.ServiceModel; using Communication.Contract.Wcf.DataSources;
public class ModbusSensorsService : System.ServiceProcess.ServiceBase { }
[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
public class Diagnostic : ICommunication {
    private ICommunicationCallback callback;
    public void Subscribe() { callback = OperationContext.Current.GetCallbackChannel<ICommunicationCallback>(); }
    public void Subscribe(string operation) { Subscribe(); }
    public void Unsubscribe() { }
    public void Unsubscribe(string operation) { }
    public void CheckIsAlive() { callback.IsAliveResponse(true); }
    public void GetConnected() { }
}
public static class Program {
    public static void Main(string[] args) {
        var address = Environment.GetEnvironmentVariable(""SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS"");
        if (address != null) {
            var host = new ServiceHost(new Diagnostic());
            host.AddServiceEndpoint(typeof(ICommunication), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
        }
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ""service.log""), System.Diagnostics.Process.GetCurrentProcess().Id + "" "" + string.Join("" "", args) + ""\n"");
        Console.WriteLine(""running"");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}");
            return program;
        }

        /// <summary>
        /// The service program in the collector's folder, as an installed collector has it.
        /// </summary>
        private void PutServiceProgram()
        {
            var program = ServiceProgramFile();
            Directory.CreateDirectory(app);
            // File.Copy does not overwrite, so this runs at most once per test.
            File.Copy(program, serviceProgram);
            foreach (var assembly in new[] { "Communication.Contract.Wcf.dll", "Services.PublishSubscribe.dll" })
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(program), assembly), Path.Combine(app, assembly));
            }
        }

        /// <summary>
        /// The updater's self-extracting setup holding a Syvilin.Bat.Collector.Update.exe that notes its arguments in
        /// started.log beside itself.
        /// </summary>
        private void PackUpdaterSetup(string setup)
        {
            var folder = Directory.CreateDirectory(Path.Combine(root, "setup")).FullName;
            Compile(Path.Combine(folder, "Syvilin.Bat.Collector.Update.exe"), new[] { "System.dll" },
                "class Program { static void Main(string[] args) { System.IO.File.WriteAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"started.log\"), string.Join(\" \", args)); } }");
            // Sfx packs the folder into a self-extracting setup and must exit with 0.
            Assert.Equal(0, Run(Path.Combine(BinFolder, "Sfx.exe"), $"pack \"{folder}\" \"{setup}\""));
        }

        private static void Compile(string program, string[] references, string source)
        {
            using (var compiler = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var result = compiler.CompileAssemblyFromSource(new CompilerParameters(references, program) { GenerateExecutable = true }, source);
                // Warnings are tolerated; any error fails the test.
                Assert.Empty(result.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
            }
        }

        private void RunUpdater(HeartbeatServer.Server server, string arguments)
        {
            var info = new ProcessStartInfo(Path.Combine(BinFolder, "Syvilin.Bat.Collector.Update.exe"), arguments) { UseShellExecute = false };
            // The updater looks for its setup under the server's updates/ path.
            info.EnvironmentVariables["SYVILIN_COLLECTOR_UPDATES"] = server.BaseAddress + "updates/";
            Assert.Equal(0, Run(info));
        }

        private static int Run(string program, string arguments) => Run(new ProcessStartInfo(program, arguments) { UseShellExecute = false });

        private static int Run(ProcessStartInfo info)
        {
            using (var process = Process.Start(info))
            {
                // Each program gets at most two minutes.
                Assert.True(process.WaitForExit(120_000), info.FileName + " did not finish.");
                return process.ExitCode;
            }
        }

        private static int[] ServiceStarts(string log) => File.Exists(log)
            ? File.ReadAllLines(log).Select(l => int.Parse(l.Split(' ')[0])).ToArray()
            : new int[0];

        private static bool IsRunning(int pid)
        {
            try
            {
                var stat = File.ReadAllText($"/proc/{pid}/stat");
                // The state follows the last ')', because the command name in parentheses may
                // itself contain spaces or ')'. "Z" is an exited process whose entry remains, so
                // it counts as not running.
                return stat.Substring(stat.LastIndexOf(')') + 2, 1) != "Z";
            }
            catch (IOException)
            {
                // A missing /proc entry throws an IOException and means the process has gone.
                return false;
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Up to 100 tries of 100 ms, about 10 s in all.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(condition());
        }

        private static HeartbeatServer.Server StartServer(string updates)
        {
            var server = new HeartbeatServer.Server(HeartbeatTests.FreePort(), updates);
            server.Start();
            return server;
        }

        private static void RemoveRegistryKeys()
        {
            new UpdateRegistry(UpdateStateKey).Remove();
            new UpdateRegistry(UpdaterKey).Remove();
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, throwOnMissingSubKey: false);
        }
    }
}
