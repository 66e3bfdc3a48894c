/*
 * Keeps a Windows service installed, running and answering a diagnostic ping, and can bring it to
 * Stopped. Start and Stop each make one attempt through their internal routine. If that attempt
 * fails, they kill the process named after the service file and try once more. Once the service is
 * Running, a WCF diagnostic client asks whether it is alive and waits for the reply through a
 * callback event. If there is no good reply, the service is restarted by calling Stop then Start.
 * The restartNumber field is shared across all calls and bounds how many times this can happen.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using NLog;
using ServiceUtil;
using Syvilin.AutoUpdate.Process;
using Syvilin.Bat.Collector.Core.Service_References.ModbusConnection;

namespace Syvilin.Bat.Collector.Update.Update
{
    public class UpdateService : IUpdateService
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Minutes, passed to TimeSpan.FromMinutes, so each status wait lasts at most 3 minutes.
        /// </summary>
        private const int WaitForActionTimeout = 3;
        private readonly string serviceDisplayName;
        private readonly string serviceFileName;
        /// <summary>
        /// Milliseconds for WaitOne, so a ping waits at most 60 seconds.
        /// </summary>
        private const int PingTimeout = 60000;
        private const int MaximumRestartAttempts = 2;
        /// <summary>
        /// Starts at 1 and is never reset, so restarts run at values 1 and 2. At 3, 3 &gt; 2 blocks
        /// any further restart for the life of this object.
        /// </summary>
        private int restartNumber = 1;

        /// <summary>
        /// The service's diagnostics endpoint; SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS names another (a net.tcp address
        /// where named pipes can't be reached, as under Mono).
        /// </summary>
        private static string DiagnosticAddress => Environment.GetEnvironmentVariable("SYVILIN_COLLECTOR_DIAGNOSTIC_ADDRESS")
            ?? Communication.Contract.Wcf.BindingConstants.ServiceNetPipeBindingConstants.ModbusPipeDiagnosticAddress;

        /// <summary>
        /// serviceDisplayName is compared with ServiceName, not the display name. serviceFileName
        /// is used both to install the service and to derive the process name to kill.
        /// </summary>
        public UpdateService(string serviceDisplayName, string serviceFileName)
        {
            this.serviceDisplayName = serviceDisplayName;
            this.serviceFileName = serviceFileName;
        }

        public void Start()
        {
            // On a false result or a caught exception, the process is killed and one more attempt
            // is made. The result of that second attempt is ignored.
            if (StartInternal()) return;

            KillProcess();
            StartInternal();
        }

        /// <summary>
        /// Returns true only through the Running case. It returns false for any other status, such
        /// as Paused, and for any exception, including WaitForStatus timing out.
        /// </summary>
        private bool StartInternal()
        {
            ServiceController controller = null;

            try
            {
                controller = GetService();
                if (controller == null)
                {
                    // If installation is skipped or fails, GetService returns null again. Reading
                    // Status then throws, and the catch turns that into false.
                    InstallService();
                    controller = GetService();
                }
                logger.Debug($"'{serviceDisplayName}' Check if it is running. Current state is: {controller.Status}");
                switch (controller.Status)
                {
                    case ServiceControllerStatus.StartPending:
                        // Waits for the pending start to finish. A timeout throws and is caught
                        // below.
                        controller.WaitForStatus(
                            ServiceControllerStatus.Running,
                            TimeSpan.FromMinutes(WaitForActionTimeout));
                        goto case ServiceControllerStatus.Running;
                    // A stopping service must reach Stopped before Start can be called on it.
                    case ServiceControllerStatus.StopPending:
                        controller.WaitForStatus(
                            ServiceControllerStatus.Stopped,
                            TimeSpan.FromMinutes(WaitForActionTimeout));
                        StartService(controller);
                        goto case ServiceControllerStatus.Running;
                    case ServiceControllerStatus.Stopped:
                        StartService(controller);
                        goto case ServiceControllerStatus.Running;
                    case ServiceControllerStatus.Running:
                        // The outcome of the communication check does not change the true return
                        // value.
                        CheckCommunicationWithService();
                        logger.Debug("'" + serviceDisplayName + "' started.");
                        return true;
                }

                return false;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error occurred while starting '" + serviceDisplayName + "'.");
                return false;
            }
            finally
            {
                // Disposes the controller on every path, including when an exception is thrown.
                controller?.Dispose();
            }
        }

        /// <summary>
        /// RestartService calls Start, which reaches this method again once Running. This makes the
        /// restarts nested, and the shared counter is what ends the recursion.
        /// </summary>
        private void CheckCommunicationWithService()
        {
            logger.Debug("Check if service communicate");
            if (!IsCommunicationOk())
            {
                if (restartNumber <= MaximumRestartAttempts)
                {
                    logger.Debug($"Communication failed. Try restart service, attempt: {restartNumber}");
                    restartNumber++;
                    RestartService();
                }
            }
        }

        /// <summary>
        /// Subscribe is called before CheckIsAlive so the reply can come back through the callback
        /// handler. Any exception logs a warning and yields false, and in that case Unsubscribe is
        /// skipped.
        /// </summary>
        private bool IsCommunicationOk()
        {
            try
            {
                var callbackHandler = new DiagnosticSetup();
                using (var client = new ModbusDiagnosticWcfClient(
                    callbackHandler,
                    DiagnosticAddress,
                    null))
                {
                    client.Subscribe();

                    var status = TryIfServiceIsAlive(callbackHandler, () =>
                    {
                        client.CheckIsAlive();
                    });

                    client.Unsubscribe();

                    return status;
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Checking service communication failed.");
            }

            return false;
        }

        /// <summary>
        /// The handler is attached before the action runs so that a fast reply is not missed. The
        /// flag starts false, so if nothing arrives within PingTimeout the result is false.
        /// WaitOne's own return value is ignored.
        /// </summary>
        private bool TryIfServiceIsAlive(DiagnosticSetup diagnostic, Action action)
        {
            using (var waitHandler = new AutoResetEvent(false))
            {
                var isAliveFlag = false;
                void DiagnosticOnIsAliveStatus(object sender, bool status)
                {
                    isAliveFlag = status;
                    waitHandler.Set();
                }
                diagnostic.IsAliveStatus += DiagnosticOnIsAliveStatus;
                action.Invoke();
                waitHandler.WaitOne(PingTimeout);
                // Detaching before the using block disposes waitHandler keeps a late callback from
                // calling Set on a disposed handle.
                diagnostic.IsAliveStatus -= DiagnosticOnIsAliveStatus;
                logger.Info($"Is Modbus service alive: {isAliveFlag}");
                return isAliveFlag;
            }
        }

        private void RestartService()
        {
            logger.Debug("== Restart service ==");
            Stop();
            Start();
        }

        /// <summary>
        /// Throws if the service does not reach Running within 3 minutes, which StartInternal
        /// catches.
        /// </summary>
        private void StartService(ServiceController serviceController)
        {
            serviceController.Start();
            serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(WaitForActionTimeout));
        }

        private ServiceController GetService()
        {
            // The match is an exact, case-sensitive string comparison. Returns null when no such
            // service is installed.
            return ServiceController.GetServices().FirstOrDefault(service => service.ServiceName == serviceDisplayName);
        }

        private void InstallService()
        {
            logger.Debug("'" + serviceDisplayName + "' is not installed. Installing service.");
            // Installation is skipped when the path is empty or the file does not exist.
            if (string.IsNullOrEmpty(serviceFileName) || !File.Exists(serviceFileName))
            {
                logger.Debug("'" + serviceDisplayName + "' cannot be installed, because installation file: '" + serviceFileName + "' is missing.");
                return;
            }
            ServiceHelper.InstallServices(new[] { serviceFileName });
        }

        public void Stop()
        {
            // Mirrors Start: one attempt, then kill the process and retry once, ignoring the
            // second result.
            if (StopInternal()) return;
            KillProcess();
            StopInternal();
        }

        private bool StopInternal()
        {
            try
            {
                using (var controller = ServiceController.GetServices()
                        .FirstOrDefault(service => service.ServiceName == serviceDisplayName)
                )
                {
                    // A service that is not installed counts as already stopped, so the method
                    // returns true.
                    if (controller == null)
                    {
                        logger.Debug("'" + serviceDisplayName + "' cannot be stopped, because is not installed.");
                        return true;
                    }

                    switch (controller.Status)
                    {
                        case ServiceControllerStatus.StopPending:
                            controller.WaitForStatus(
                                ServiceControllerStatus.Stopped,
                                TimeSpan.FromMinutes(WaitForActionTimeout));
                            goto case ServiceControllerStatus.Stopped;
                        // A service that is still starting is stopped directly, just like a
                        // running one.
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.Running:
                            logger.Debug("Stopping '" + serviceDisplayName + "'.");
                            controller.Stop();
                            controller.WaitForStatus(
                                ServiceControllerStatus.Stopped,
                                TimeSpan.FromMinutes(WaitForActionTimeout));
                            goto case ServiceControllerStatus.Stopped;
                        case ServiceControllerStatus.Stopped:
                            logger.Debug("'" + serviceDisplayName + "' stopped.");
                            return true;
                    }

                    // Other statuses, such as Paused, return false, so Stop kills the process and
                    // retries.
                    return false;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error occurred while stopping '" + serviceDisplayName + "'.");
                return false;
            }
        }

        private void KillProcess()
        {
            // Strips the folder and extension, so "C:\bin\Worker.exe" gives the process name
            // "Worker".
            var serviceFileNameWithoutExtension = Path.GetFileNameWithoutExtension(serviceFileName);
            var killed = ProcessUtility.StopProcess(serviceFileNameWithoutExtension);
            logger.Debug($"Try stop process: '{serviceFileNameWithoutExtension}'. Was it stopped: '{killed}'");
        }
    }
}
