/*
 * Persists the last heartbeat answer as JSON in heartbeat.json. It stores the save time, the
 * answer's ETag and its payload, which UpdateHeartbeat compares against and rewrites on each run.
 */
using System;
using Settings.Core.Repository;

namespace Syvilin.Bat.Collector.Update
{
    public class HeartbeatStorage : JsonCoreEngine<HeartbeatSettings>
    {
        public const string HEARTBEAT_FILE = "heartbeat.json";

        public HeartbeatStorage() : base(HEARTBEAT_FILE)
        {
        }
    }

    public class HeartbeatSettings
    {
        public DateTimeOffset? TimeStamp { get; set; }

        public string ETag { get; set; }

        public global::Heartbeat.HeartbeatInfo Heartbeat { get; set; }
    }
}
