// Stand-in for the Windows Service Control Manager (absent here; Mono's System.ServiceProcess.ServiceController
// throws NotImplementedException) and for installing a service program into it (installutil). Only the members
// the collector's updater (030) and GUI (028) call.
// Services are kept in services.json in the folder named by SYVILIN_STANDINS_DIR (default: <temp>/syvilin-standins):
// name, program, arguments and the process id of the running program. ServiceHelper.InstallServices registers
// the service class (a ServiceBase subclass) of each program under its class name, to be run as
// "<program> --console" (Mono runs a service program in process that way; ServiceBase.Run needs mono-service).
// Start runs the program with Mono (its output to <name>.log in that folder) and returns once the program has written
// its first line; Stop ends its process; Status is Running while that process lives, else Stopped.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public string DisplayName => Registration?.DisplayName ?? ServiceName;

        public ServiceControllerStatus Status
        {
            get
            {
                var registration = Registration ?? throw new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
                return IsAlive(registration) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        private ServiceRegistration Registration => ServiceStore.Load().FirstOrDefault(s => s.ServiceName == ServiceName);

        public static ServiceController[] GetServices() => ServiceStore.Load().Select(s => new ServiceController(s.ServiceName)).ToArray();

        public void Refresh()
        {
        }

        public void Start()
        {
            var registration = Registration ?? throw new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
            if (IsAlive(registration))
            {
                throw new InvalidOperationException($"An instance of the service {ServiceName} is already running.");
            }

            // The program's output goes to <name>.log beside services.json; a service has started when it writes
            // its first line (or when it ends, or after a minute).
            var log = Path.Combine(Path.GetDirectoryName(ServiceStore.StoreFile), ServiceName + ".log");
            File.WriteAllText(log, "");
            var info = new ProcessStartInfo("/bin/sh", $"-c 'exec mono \"$0\" {registration.Arguments} > \"$1\" 2>&1 < /dev/null' \"{registration.Program}\" \"{log}\"")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(registration.Program)
            };
            using (var process = Process.Start(info))
            {
                registration.ProcessId = process.Id;
                for (var waited = 0; waited < 60_000 && new FileInfo(log).Length == 0 && !process.HasExited; waited += 100)
                {
                    Thread.Sleep(100);
                }
            }

            ServiceStore.Update(registration);
        }

        public void Stop()
        {
            var registration = Registration ?? throw new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
            if (!IsAlive(registration))
            {
                throw new InvalidOperationException($"The service {ServiceName} is not running.");
            }

            try
            {
                using (var process = Process.GetProcessById(registration.ProcessId))
                {
                    process.Kill();
                }
            }
            catch (ArgumentException)
            {
                // It has ended.
            }
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException($"Service {ServiceName} did not reach {desiredStatus} in {timeout}.");
                }

                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The program runs while its process lives (not a zombie) and is still that program.
        /// </summary>
        private static bool IsAlive(ServiceRegistration registration)
        {
            if (registration.ProcessId == 0)
            {
                return false;
            }

            try
            {
                var stat = File.ReadAllText($"/proc/{registration.ProcessId}/stat");
                var commandLine = File.ReadAllText($"/proc/{registration.ProcessId}/cmdline");
                return stat.Substring(stat.LastIndexOf(')') + 2, 1) != "Z" && commandLine.Contains(Path.GetFileName(registration.Program));
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    internal sealed class ServiceRegistration
    {
        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public string Program { get; set; }

        public string Arguments { get; set; }

        public int ProcessId { get; set; }
    }

    internal static class ServiceStore
    {
        public static string StoreFile => Path.Combine(
            Environment.GetEnvironmentVariable("SYVILIN_STANDINS_DIR") ?? Path.Combine(Path.GetTempPath(), "syvilin-standins"),
            "services.json");

        public static List<ServiceRegistration> Load() => File.Exists(StoreFile)
            ? JsonConvert.DeserializeObject<List<ServiceRegistration>>(File.ReadAllText(StoreFile)) ?? new List<ServiceRegistration>()
            : new List<ServiceRegistration>();

        public static void Update(ServiceRegistration registration)
        {
            var services = Load().Where(s => s.ServiceName != registration.ServiceName).ToList();
            services.Add(registration);
            Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
            File.WriteAllText(StoreFile, JsonConvert.SerializeObject(services, Formatting.Indented));
        }
    }
}

namespace ServiceUtil
{
    using System.ServiceProcess;

    public static class ServiceHelper
    {
        /// <summary>
        /// Registers the service classes of the programs; a program already registered keeps its process.
        /// </summary>
        public static void InstallServices(string[] files)
        {
            foreach (var file in files.Select(Path.GetFullPath))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                var services = types.Where(t => !t.IsAbstract && IsService(t)).ToList();
                if (services.Count == 0)
                {
                    throw new InvalidOperationException($"{file} holds no service (a ServiceBase subclass).");
                }

                foreach (var service in services)
                {
                    var existing = ServiceStore.Load().FirstOrDefault(s => s.ServiceName == service.Name);
                    ServiceStore.Update(new ServiceRegistration
                    {
                        ServiceName = service.Name,
                        DisplayName = service.Name,
                        Program = file,
                        Arguments = "--console",
                        ProcessId = existing?.ProcessId ?? 0
                    });
                }
            }
        }

        private static bool IsService(Type type)
        {
            for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                if (baseType.FullName == "System.ServiceProcess.ServiceBase")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
