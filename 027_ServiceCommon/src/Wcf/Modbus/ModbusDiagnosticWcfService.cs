/*
 * Answers a liveness probe for the Modbus service. CheckIsAlive decides from the configured
 * Ethernet sources and the Modbus service's LastAction, logs the verdict and publishes it through
 * IsAliveResponse.
 */
using Communication.Contract.Wcf.DataSources;
using NLog;
using Services.PublishSubscribe;
using System;
using System.Linq;
using System.ServiceModel;
using NLog.Fluent;

namespace ServiceCommon.Wcf.Modbus
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ModbusDiagnosticWcfService : SubscriptionManager<ICommunicationCallback>, ICommunication
    {
        private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ModbusWcfService modbusWcfService;
        private readonly Func<Settings.DeviceSettings.DeviceSettingsTree> getDevicesFunc;

        private const int HoursToDecideServiceIsNotResponse = 4;

        public ModbusDiagnosticWcfService(
            ModbusWcfService modbusWcfService,
            Func<Settings.DeviceSettings.DeviceSettingsTree> getDevicesFunc)
        {
            this.modbusWcfService = modbusWcfService ?? throw new ArgumentNullException(nameof(modbusWcfService));
            this.getDevicesFunc = getDevicesFunc;
        }

        public void CheckIsAlive()
        {
            var isAlive = false;
            // The service counts as alive when no Ethernet source is configured or the last action
            // is at most four hours old. For example, with LastAction at 10:00, a check at 13:59
            // gives a cutoff of 09:59 and reports alive, while a check at 14:01 gives a cutoff of
            // 10:01 and reports not alive.
            if (!IsAnyDeviceConnected() || modbusWcfService.LastAction >= DateTimeOffset.Now.AddHours(-1 * HoursToDecideServiceIsNotResponse))
                isAlive = true;
            logger.Info($"Check if service is alive: {isAlive}");
            IsAliveResponse(isAlive);
        }

        private bool IsAnyDeviceConnected()
        {
            // A null getter or a null tree counts as having no device, which makes the service
            // report alive.
            var devices = getDevicesFunc?.Invoke();
            return devices != null && devices.EthernetSources.Any();
        }

        public void GetConnected()
        {
            throw new NotSupportedException("Not used for diagnostic purposes.");
        }

        public void IsAliveResponse(bool isAlive)
        {
            Publish(nameof(IsAliveResponse), isAlive);
        }
    }
}
