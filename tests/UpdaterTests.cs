using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Desktop.WinForms;
using InstallUtil;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Syvilin.AutoUpdate;
using Syvilin.AutoUpdate.Process;
using Syvilin.AutoUpdate.Schema;
using Syvilin.Bat1.Heartbeat;
using Syvilin.Bat1.Library.Device.Models.Version;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The BAT1 updater chain (006, 005, 012, 016) against the stand-ins for the Windows hosts. The stand-ins
    /// keep their records in a temporary SYVILIN_STANDINS_DIR and %windir%; the registry is Mono's, so the
    /// keys used here are removed after each test.
    /// </summary>
    public sealed class UpdaterTests : IDisposable
    {
        private const string TaskName = "Syvilin.Bat1.Update";
        private const string UpdaterRegistryKey = @"Software\Syvilin\Syvilin.Bat1.Update.exe";
        private const string ProductName = "Syvilin BAT1";
        private const string ProductCode = "{0E5B1A7C-3D2F-4C1B-9A11-B47100000001}";
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProductCode;
        /// <summary>
        /// The data folder depends on the major version of the software.
        /// </summary>
        private static readonly string DataFolder = new SpecialFolders(@"Syvilin\Bat1\V" + SwVersion.Major).CommonDataFolder;
        private static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string root = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));

        public UpdaterTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "Windows", "Sysnative"));
            Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", Path.Combine(root, "standins"));
            Environment.SetEnvironmentVariable("windir", Path.Combine(root, "Windows"));
            // Leftovers from an earlier run would change what the updater finds, so they are
            // removed before each test.
            new UpdateRegistry(UpdaterRegistryKey).Remove();
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, throwOnMissingSubKey: false);
        }

        public void Dispose()
        {
            foreach (var line in File.Exists(Path.Combine(root, "app", "gui.log")) ? File.ReadAllLines(Path.Combine(root, "app", "gui.log")) : new string[0])
            {
                try
                {
                    Process.GetProcessById(int.Parse(line)).Kill();
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
                {
                    // It has ended.
                }
            }

            new UpdateRegistry(UpdaterRegistryKey).Remove();
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, throwOnMissingSubKey: false);
            Environment.SetEnvironmentVariable("SYVILIN_STANDINS_DIR", null);
            Environment.SetEnvironmentVariable("SYVILIN_ONLINE_STORE", null);
            Environment.SetEnvironmentVariable("windir", null);
            Directory.Delete(root, recursive: true);
        }

        [Fact]
        public void Broker_runs_the_updater_task_with_force()
        {
            // Without the updater task registered, the broker fails.
            Assert.NotEqual(0, RunProgram(Path.Combine(BinFolder, "Update.Broker.exe")));

            new Scheduler(TaskName + ".exe").Register("/bin/true");
            Assert.Equal(0, RunProgram(Path.Combine(BinFolder, "Update.Broker.exe")));

            var task = TaskService.Instance.FindTask(TaskName);
            var run = Assert.Single(task.Runs);
            Assert.Equal("/bin/true", run.Path);
            Assert.Equal("-f", run.Arguments);
            Assert.True(run.Started);
            Assert.Equal("", task.Definition.Actions.OfType<ExecAction>().Single().Arguments);
        }

        [Fact]
        public void Updater_updates_itself_when_the_store_has_a_new_etag()
        {
            var updates = Directory.CreateDirectory(Path.Combine(root, "updates")).FullName;
            var setup = Path.Combine(updates, "Syvilin.Bat1.Update.Setup.exe");
            PackSetup(setup, "updater 1");
            using (var server = StartServer(updates))
            using (var installer = new Installer(TaskName + ".exe", TaskName + ".Setup.exe", TaskName + ".Setup.Offline.exe"))
            {
                var address = server.BaseAddress + "updates/Syvilin.Bat1.Update.Setup.exe";
                installer.Install(address);
                // Installing stores the setup's ETag, and the task then runs the update file named
                // by that ETag.
                var installedETag = new UpdateRegistry(UpdaterRegistryKey).Etag;
                Assert.NotNull(installedETag);
                Assert.Equal(installer.UpdateFile(installedETag), TaskPath());

                // The setup is unchanged, so the ETag is the same and no update happens.
                Assert.False(installer.Update(out _, out _, address));

                // New content gives the setup a new ETag on the server.
                PackSetup(setup, "updater 2");
                Assert.True(installer.Update(out var eTag, out var oldETag, address));
                Assert.Equal(installedETag, oldETag);
                Assert.NotEqual(oldETag, eTag);
                Assert.Equal(eTag, new UpdateRegistry(UpdaterRegistryKey).Etag);
                Assert.Equal("updater 2", File.ReadAllText(installer.UpdateFile(eTag)));
                Assert.Equal(installer.UpdateFile(eTag), TaskPath());
            }
        }

        [Fact]
        public void Updater_with_force_installs_the_cached_update_and_restarts_the_program()
        {
            var app = Path.Combine(root, "app");
            // Version 8.1.0 is installed and started so the update has both a product to replace
            // and a program to restart.
            ProcessUtility.InstallMsi(MakePackage("8.1.0"), app);
            var program = Process.Start(Path.Combine(app, "Syvilin.Bat1.Ui.exe"));
            WaitFor(() => File.Exists(Path.Combine(app, "gui.log")));
            var storage = new SettingsStorage(DataFolder);
            // The settings live in the machine's shared data folder, not under root, so their
            // earlier content is put back in finally.
            var oldSettings = File.Exists(storage.FullName) ? File.ReadAllText(storage.FullName) : null;
            try
            {
                var settings = storage.GetSettingsOrDefault();
                settings.UpdateFullName = MakePackage("8.2.0");
                storage.Save(settings);

                Assert.Equal(0, RunProgram(Path.Combine(BinFolder, "Syvilin.Bat1.Update.exe"), "-f"));

                var installed = ProcessUtility.GetInstallApplicationProperties(ProductName);
                Assert.Equal("8.2.0", installed.DisplayVersion);
                Assert.Equal(app, installed.InstallLocation);
                Assert.Equal(UpdateState.None, new UpdateRegistry(UpdaterRegistryKey).GetUpdateState());
                Assert.Equal("", storage.Load().UpdateFullName);
                var msiexec = File.ReadAllLines(Path.Combine(root, "standins", "msiexec.log"));
                Assert.Contains("/X" + ProductCode, msiexec[1]);
                Assert.Contains("8.2.0.msi", msiexec[2]);
                // The program sleeps for 60 s, so its exit within 10 s is the updater's doing.
                Assert.True(program.WaitForExit(10_000));
                // A second id in gui.log shows the program was started again.
                WaitFor(() => File.ReadAllLines(Path.Combine(app, "gui.log")).Length == 2);
            }
            finally
            {
                if (oldSettings == null)
                {
                    File.Delete(storage.FullName);
                }
                else
                {
                    File.WriteAllText(storage.FullName, oldSettings);
                }
            }
        }

        [Fact]
        public void Setup_custom_action_installs_the_updater_and_uninstall_removes_it()
        {
            var target = Directory.CreateDirectory(Path.Combine(root, "Syvilin BAT1")).FullName;
            File.WriteAllText(Path.Combine(target, "Syvilin.Bat1.Ui.exe"), "program");
            // The updater's config is later checked for ApplicationNameSmall taken from this file.
            File.WriteAllText(Path.Combine(target, "Syvilin.Bat1.Ui.exe.config"),
                "<configuration><appSettings><add key=\"CompanyDirectory\" value=\"Syvilin\" /><add key=\"ApplicationNameSmall\" value=\"Bat1\" /></appSettings></configuration>");
            File.Copy(Path.Combine(BinFolder, "PnPutil.exe"), Path.Combine(root, "Windows", "Sysnative", "PnPutil.exe"));
            var updates = Directory.CreateDirectory(Path.Combine(root, "updates")).FullName;
            PackSetup(Path.Combine(updates, "Syvilin.Bat1.Update.Setup.exe"), "updater 1");
            using (var server = StartServer(updates))
            {
                Environment.SetEnvironmentVariable("SYVILIN_ONLINE_STORE", server.BaseAddress + "updates/");
                var state = new Hashtable();
                // Install and then Commit share one state table, in the order Windows Installer
                // calls them.
                CustomAction(target, action => { action.Install(state); action.Commit(state); });

                var pnputil = File.ReadAllText(Path.Combine(root, "standins", "pnputil.log"));
                Assert.Contains("-i -a " + Path.Combine(target, "Drivers", "calvolor", "ftdiport.inf"), pnputil);
                Assert.Contains("-i -a " + Path.Combine(target, "Drivers", "calvolor", "ftdibus.inf"), pnputil);
                var updater = InstallUtil.Settings.GetAutoUpdate().UpdateFile(new UpdateRegistry(UpdaterRegistryKey).Etag);
                Assert.Equal(updater, TaskPath());
                // The task was run once right after it was set up.
                Assert.Single(TaskService.Instance.FindTask(TaskName).Runs);
                Assert.Contains("ApplicationNameSmall", File.ReadAllText(updater + ".config"));
                Assert.True(File.Exists(Path.Combine(target, "Bat1.exe")));

                // An update uninstalls the program while the updater runs: the updater stays.
                new UpdateRegistry(UpdaterRegistryKey).SetUpdateState(UpdateState.BeforeUninstall);
                CustomAction(target, action => action.Uninstall(state));
                Assert.NotNull(TaskService.Instance.FindTask(TaskName));
                Assert.False(File.Exists(Path.Combine(target, "Bat1.exe")));

                // With no update in progress, uninstall also removes the task, the stored ETag and
                // the updater file.
                new UpdateRegistry(UpdaterRegistryKey).SetUpdateState(UpdateState.None);
                CustomAction(target, action => action.Uninstall(state));
                Assert.Null(TaskService.Instance.FindTask(TaskName));
                Assert.Null(new UpdateRegistry(UpdaterRegistryKey).Etag);
                Assert.False(File.Exists(updater));
            }
        }

        /// <summary>
        /// Windows Installer's part: it creates the setup's installer class with the context of the installation.
        /// </summary>
        private static void CustomAction(string targetDir, Action<InstallerHelper> step)
        {
            using (var action = new InstallerHelper { Context = new System.Configuration.Install.InstallContext() })
            {
                // Windows Installer passes directory properties with a trailing separator; '/'
                // matches it on these paths.
                action.Context.Parameters["targetdir"] = targetDir + "/";
                action.Context.Parameters["assemblypath"] = Path.Combine(targetDir, "InstallUtil.dll");
                step(action);
            }
        }

        /// <summary>
        /// A BAT1 package for the Windows Installer stand-in: its Property table and a program that notes its process id
        /// in gui.log beside it and waits.
        /// </summary>
        private string MakePackage(string version)
        {
            var program = Path.Combine(root, "Syvilin.Bat1.Ui.exe");
            // The program is compiled only once per test root and shared by every package built in
            // it.
            if (!File.Exists(program))
            {
                using (var compiler = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    // The program appends its process id to gui.log beside it, then sleeps for 60
                    // s so it is still running when the update comes.
                    var result = compiler.CompileAssemblyFromSource(new CompilerParameters(new[] { "System.dll" }, program) { GenerateExecutable = true },
                        "class Program { static void Main() { System.IO.File.AppendAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"gui.log\"), " +
                        "System.Diagnostics.Process.GetCurrentProcess().Id + \"\\n\"); System.Threading.Thread.Sleep(60000); } }");
                    Assert.Empty(result.Errors);
                }
            }

            var package = Path.Combine(root, "bat1_" + version + ".msi");
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("Property").Open()))
                {
                    writer.Write($"ProductCode={ProductCode}\nProductName={ProductName}\nProductVersion={version}\nManufacturer=Syvilin\n");
                }

                zip.CreateEntryFromFile(program, "Syvilin.Bat1.Ui.exe");
            }

            return package;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // This waits at most 100 × 100 ms = 10 s, then asserts once more so a timeout fails
            // the test.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            Assert.True(condition());
        }

        private static string TaskPath()
        {
            return TaskService.Instance.FindTask(TaskName).Definition.Actions.OfType<ExecAction>().Single().Path;
        }

        /// <summary>
        /// Makes the updater's self-extracting setup holding Syvilin.Bat1.Update.exe, with the given text, and its config.
        /// </summary>
        private void PackSetup(string setup, string updaterText)
        {
            // Each pack uses its own folder, so a repack never picks up files from the one before.
            var folder = Path.Combine(root, "setup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, TaskName + ".exe"), updaterText);
            File.WriteAllText(Path.Combine(folder, TaskName + ".exe.config"), "<configuration><appSettings></appSettings></configuration>");
            Assert.Equal(0, RunProgram(Path.Combine(BinFolder, "Sfx.exe"), $"pack \"{folder}\" \"{setup}\""));
        }

        private static HeartbeatServer.Server StartServer(string updates)
        {
            // Port 0 asks the system for a free port; the listener is stopped so the server can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HeartbeatServer.Server(port, updates);
            server.Start();
            return server;
        }

        private static int RunProgram(string program, string arguments = "")
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                // Any program that hasn't ended within 60 s fails the test with its path.
                Assert.True(process.WaitForExit(60_000), program + " did not finish.");
                return process.ExitCode;
            }
        }
    }
}
