using Syvilin.Heartbeat.Client;

namespace Syvilin.Bat1.Heartbeat
{
    /// <summary>
    /// Represents configuration of heart beat service.
    /// </summary>
    public class HeartbeatConfiguration : Settings
    {
        /// <summary>
        /// Gets or sets full path to update file.
        /// </summary>
        public string UpdateFullName { get; set; }
    }
}
