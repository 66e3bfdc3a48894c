using System;
using System.Collections.Generic;
using System.Linq;
using Communication.Contract.Wcf.DataContracts;
using Settings.Core;
using Settings.Core.Repository;
using Settings.DataSourceSettings.Modbus;
using Settings.DeviceSettings;

namespace Settings
{
    /// <summary>
    /// The collector's settings, the file ManagerSettings.json in the settings folder, shared by the service,
    /// its GUI and its updater.
    /// </summary>
    public class ManagerSettings : IManagerSettings
    {
        public const string FileName = "ManagerSettings.json";
        private readonly JsonCoreEngine<SettingsTree> storage;

        public ManagerSettings() : this(AppFolders.Settings)
        {
        }

        public ManagerSettings(string folder)
        {
            storage = new JsonCoreEngine<SettingsTree>(System.IO.Path.Combine(folder, FileName));
            // A missing file gives the defaults; nothing is written until a save.
            Settings = storage.Load() ?? new SettingsTree();
        }

        public SettingsTree Settings { get; private set; }

        /// <summary>
        /// The tree returned is the live one, not a copy: changes to it show up in Settings and go
        /// out with the next save. A reload replaces Settings whole, so trees handed out earlier
        /// are no longer saved, and a missing file keeps the current settings.
        /// </summary>
        public DeviceSettingsTree LoadDevices(bool reload)
        {
            lock (storage)
            {
                if (reload)
                    Settings = storage.Load() ?? Settings;
                return Settings.Devices;
            }
        }

        public void SaveDevices()
        {
            lock (storage)
                storage.Save(Settings);
        }

        public void SaveConnection(WebApiConnectionInfo connection)
        {
            lock (storage)
            {
                Settings.Connection = connection;
                storage.Save(Settings);
            }
        }

        public bool UpdateDevice(string uid, string name, DateTime synchronized, Guid? guid)
        {
            lock (storage)
            {
                var device = Settings.Devices.EthernetSources
                    .SelectMany(s => s.Devices.Select(d => new { Uid = $"{s.Address}-{d.Address}", Device = d }))
                    .FirstOrDefault(d => d.Uid == uid)?.Device;
                if (device == null)
                    return false;
                device.Name = name ?? device.Name;
                device.Synchronized = synchronized;
                device.Guid = guid;
                storage.Save(Settings);
                return true;
            }
        }

        public string HeartbeatUrl => Settings.HeartbeatUrl;

        public SystemInfo SystemInfo { get; } = new SystemInfo();

        public bool UpdateEndpoints(List<Heartbeat.Endpoint> endpoints)
        {
            lock (storage)
            {
                // Type and address are compared in order, so the same endpoints in another order
                // count as new and are saved.
                if (endpoints.Select(e => (e.Type, e.Address)).SequenceEqual(Settings.Endpoints.Select(e => (e.Type, e.Address))))
                    return false;
                Settings.Endpoints = endpoints;
                // Without a Heartbeat endpoint, the old URL stays.
                Settings.HeartbeatUrl = endpoints.FirstOrDefault(e => e.Type == Heartbeat.EndpointType.Heartbeat)?.Address ?? Settings.HeartbeatUrl;
                storage.Save(Settings);
                return true;
            }
        }
    }

    /// <summary>
    /// What ManagerSettings.json holds. Property names are the JSON keys, so renaming one loses its
    /// value from existing files.
    /// </summary>
    public class SettingsTree
    {
        /// <summary>
        /// The source managers' settings.
        /// </summary>
        public List<ModbusManagerSettings> Sources { get; set; } = new List<ModbusManagerSettings>();

        public DeviceSettingsTree Devices { get; set; } = new DeviceSettingsTree();

        /// <summary>
        /// The cloud connection of the last login.
        /// </summary>
        public WebApiConnectionInfo Connection { get; set; }

        public string HeartbeatUrl { get; set; }

        public List<Heartbeat.Endpoint> Endpoints { get; set; } = new List<Heartbeat.Endpoint>();
    }
}
