using System;
using System.Collections.Generic;
using Communication.Contract.Wcf.DataContracts;
using Settings.Core;
using Settings.DeviceSettings;

namespace Settings
{
    public interface IManagerSettings
    {
        /// <summary>
        /// The configured devices, read again from the file when <paramref name="reload"/> is set.
        /// </summary>
        DeviceSettingsTree LoadDevices(bool reload);

        /// <summary>
        /// Saves the configured devices as they are now.
        /// </summary>
        void SaveDevices();

        void SaveConnection(WebApiConnectionInfo connection);

        /// <summary>
        /// Records a device's synchronization with the cloud (a null name keeps the name); false for an unknown uid.
        /// </summary>
        bool UpdateDevice(string uid, string name, DateTime synchronized, Guid? guid);

        /// <summary>
        /// Where the updater sends its heartbeat.
        /// </summary>
        string HeartbeatUrl { get; }

        SystemInfo SystemInfo { get; }

        /// <summary>
        /// Keeps the endpoints the heartbeat server gave (its Heartbeat endpoint becomes <see cref="HeartbeatUrl"/>);
        /// false when they are the ones kept already.
        /// </summary>
        bool UpdateEndpoints(List<Heartbeat.Endpoint> endpoints);
    }
}
