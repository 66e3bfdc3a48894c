using System;
using System.IO;
using Heartbeat;
using Newtonsoft.Json;

namespace Syvilin.Bat1.Heartbeat
{
    /// <summary>
    /// Provides functionality for manipulation <see cref="HeartbeatConfiguration"/>.
    /// </summary>
    public class SettingsStorage
    {
        private readonly string path;
        /// <summary>
        /// Used only when no settings file exists yet.
        /// </summary>
        private const string DefaultHeartbeatAddress = "https://sensorsapi.example/v1";

        /// <summary>
        /// Initializes new instance of the <see cref="SettingsStorage"/>.
        /// </summary>
        /// <param name="path">Path where configuration file is located.</param>
        public SettingsStorage(string path)
        {
            this.path = path ?? throw new ArgumentNullException(paramName: nameof(path), message: "Path where settings is located cannot be null.");
            // Example: path "C:\Data" gives "C:\Data\heartbeat.json".
            this.FullName = Path.Combine(path1: path, path2: Filename);
        }

        /// <summary>
        /// Gets configuration file name.
        /// </summary>
        public static string Filename => "heartbeat.json";

        /// <summary>
        /// Gets full path to configuration file.
        /// </summary>
        public string FullName { get; }

        /// <summary>
        /// Loads configuration from file.
        /// </summary>
        /// <returns>Configuration of BatAgent.</returns>
        public HeartbeatConfiguration Load()
        {
            if (!File.Exists(path: this.FullName))
            {
                // A missing file yields null, which GetSettingsOrDefault replaces with defaults.
                return null;
            }

            var json = File.ReadAllText(path: this.FullName);
            // Json.NET returns null for empty text, so a file written from null settings loads as
            // null and is replaced by defaults.
            return JsonConvert.DeserializeObject<HeartbeatConfiguration>(value: json);
        }

        /// <summary>
        /// Saves configuration to file.
        /// </summary>
        /// <param name="settings">Configuration as <see cref="HeartbeatConfiguration"/>.</param>
        public void Save(HeartbeatConfiguration settings)
        {
            this.CheckPath();
            // Null settings are written as an empty file rather than skipped.
            var settingsAsJson = settings == null ? string.Empty : JsonConvert.SerializeObject(value: settings);
            // Overwrites the whole file each time.
            File.WriteAllText(path: this.FullName, contents: settingsAsJson);
        }

        private void CheckPath()
        {
            if (Directory.Exists(path: this.path))
            {
                return;
            }

            // Needed before the first write, which fails if the folder is missing.
            Directory.CreateDirectory(path: this.path);
        }

        /// <summary>
        /// Loads BatAgent configuration from file. If the file doesn't exist, default configuration is set.
        /// </summary>
        /// <returns>Provider's configuration as <see cref="HeartbeatConfiguration"/>.</returns>
        public HeartbeatConfiguration GetSettingsOrDefault()
        {
            var settings = this.Load();
            if (settings != null)
            {
                return settings;
            }

            settings = DefaultSettings();
            // Written at once so later loads find a file. Its ETag is null, so the first server
            // ETag counts as a change.
            this.Save(settings: settings);
            return settings;
        }

        private static HeartbeatConfiguration DefaultSettings()
        {
            return new HeartbeatConfiguration
            {
                Heartbeat = new HeartbeatInfo
                {
                    Endpoints = new[] { new Endpoint { Type = EndpointType.Heartbeat, Address = DefaultHeartbeatAddress } }
                }
            };
        }
    }
}
