/*
 * Pairs a heartbeat reply's ETag header with its deserialized HeartbeatInfo body.
 */
using Heartbeat;

namespace Syvilin.Heartbeat.Client
{
    public class Settings
    {
        public string ETag { get; set; }
        public HeartbeatInfo Heartbeat { get; set; }
    }
}
