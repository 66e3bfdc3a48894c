/*
 * Connects the message queue to the web API: three handlers, one per message type, are attached or
 * detached together, and each forwards its message to IWebApi by blocking on the async call.
 * Statistics are synced, device notifications become add, update or delete calls, and connectivity
 * messages are accepted without further work. Dispose detaches the handlers and the connectivity
 * event subscription.
 */
using System;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;
using Repository.Web.Model;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.HardwareId;
using DeviceStatusInfo = Syvilin.Bat.Common.DeviceStatusInfo;

namespace Repository.Web
{
    public sealed partial class WebRepository
    {
        private void RemoveAllProcessing()
        {
            // Removes the same three handlers that AddAllProcessing attaches, matched by message
            // type and method.
            processQueue.RemoveProcessing<StatisticSample>(StatRead);

            processQueue.RemoveProcessing<DeviceStatusInfo.SourceConnectivityInfo>(ConnectionChanged);
            processQueue.RemoveProcessing<DeviceNotification>(SyncDevice);
        }

        private void AddAllProcessing()
        {
            processQueue.AddProcessing<StatisticSample>(StatRead);

            processQueue.AddProcessing<DeviceStatusInfo.SourceConnectivityInfo>(ConnectionChanged);
            processQueue.AddProcessing<DeviceNotification>(SyncDevice);
        }

        /// <summary>
        /// Returns true for every connectivity message and does nothing else with it.
        /// </summary>
        private static bool ConnectionChanged(DeviceStatusInfo.SourceConnectivityInfo info)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                logger.Info(e, $"Connection changed exception for: '{info.Device.SensorUid}'");
                return false;
            }
        }

        private bool StatRead(StatisticSample stat)
        {
            try
            {
                logger.Debug("Web repository - stat received for: '" + stat.SensorUid + "'");
                // Blocks the queue's thread until the web call ends; for cloud failures the
                // wrapped call already returns false instead of throwing.
                return webApi.SyncStatisticAsync(stat).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                logger.Info(e, $"Stat read exception: '{stat.SensorUid}'");
                return false;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Unsubscribing first stops a later login from attaching the handlers again once they
            // are removed.
            webApi.ConnectivityStatusChanged -= WebApi_ConnectivityStatusChanged;
            RemoveAllProcessing();
        }

        /// <summary>
        /// Returns the web API result for the chosen action; a null notification, or an action of
        /// None or an unknown value, ends in false after logging.
        /// </summary>
        private bool SyncDevice(DeviceNotification device)
        {
            try
            {
                if (device == null)
                    throw new ArgumentNullException(nameof(device));

                switch (device.Action)
                {
                    case DeviceAction.Add:
                        return webApi.AddDeviceAsync(MapDevice(device)).GetAwaiter().GetResult();

                    case DeviceAction.Update:
                        return webApi.UpdateDeviceAsync(MapDevice(device)).GetAwaiter().GetResult();

                    case DeviceAction.Delete:
                        return webApi.DeleteDeviceAsync(device.Uid).GetAwaiter().GetResult();

                    case DeviceAction.None:
                    default:
                        throw new InvalidOperationException("Not selected action for device synchronization");
                }
            }
            catch (Exception e)
            {
                // device?.Uid keeps the log line from throwing when the notification is null.
                logger.Info(e, $"Sync device exception: '{device?.Uid}'");
                return false;
            }
        }

        /// <summary>
        /// Builds a sensor whose parent is this machine's hardware ID, the same ID the web API
        /// registers as the terminal; Id stays unset, so AddDeviceAsync looks it up by UID.
        /// </summary>
        private static EndpointDevice MapDevice(DeviceNotification device)
        {
            return new EndpointDevice
            {
                Uid = device.Uid,
                Name = device.Name,
                Type = Bat.Api.Models.Enums.DeviceType.Sensor,
                ParentId = HwId.SystemId,
                LocationId = device.LocationId
            };
        }
    }
}
