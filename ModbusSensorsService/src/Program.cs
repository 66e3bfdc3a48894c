using System;
using System.Linq;
using System.ServiceProcess;
using ServiceCommon.Logger;
using Settings;

namespace ModbusSensors.Service
{
    internal static class Program
    {
        /// <summary>
        /// Run by the service manager; with --console the service runs in this process until Enter is pressed.
        /// </summary>
        private static void Main(string[] args)
        {
            var serviceLogger = new ServiceLogger(ModbusSensorsService.Name);
            var service = new ModbusSensorsService(new ManagerSettings(), new DiagnosticSetup(serviceLogger));
            // Without --console, the service manager drives OnStart and OnStop.
            if (!args.Contains("--console"))
            {
                ServiceBase.Run(service);
                return;
            }

            service.HostServices();
            service.Start();
            Console.WriteLine($"{ModbusSensorsService.Name} running, settings in {Settings.Core.AppFolders.Settings}; Enter stops it.");
            // With no console input, ReadLine returns null and the service runs until the process
            // is killed. End is then never reached.
            if (Console.In.ReadLine() == null)
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            service.End();
        }
    }
}
