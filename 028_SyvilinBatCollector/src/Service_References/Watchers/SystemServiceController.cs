extern alias ServiceControl;
using System;
using System.Linq;
using ServiceController = ServiceControl::System.ServiceProcess.ServiceController;
using ServiceControllerStatus = ServiceControl::System.ServiceProcess.ServiceControllerStatus;

namespace Syvilin.Bat.Collector.Service_References.Watchers
{
    /// <summary>
    /// A Windows service's state through the service control manager.
    /// </summary>
    public class SystemServiceController : ISystemServiceController
    {
        private ServiceController controller;

        public bool Init(string serviceName)
        {
            // The service name must match exactly; Init answers false when no installed service
            // has it.
            controller = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == serviceName);
            return controller != null;
        }

        /// <summary>
        /// False for a service that is not installed.
        /// </summary>
        public bool IsRunning()
        {
            if (controller == null)
                return false;
            try
            {
                // ServiceController keeps the status it read last, so Refresh is needed to see the
                // current state.
                controller.Refresh();
                return controller.Status == ServiceControllerStatus.Running;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            controller?.Dispose();
        }
    }
}
