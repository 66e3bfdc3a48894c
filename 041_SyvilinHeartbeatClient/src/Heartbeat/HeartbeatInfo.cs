namespace Heartbeat
{
    /// <summary>
    /// The heartbeat server's answer: where to send the next heartbeats and the newest update.
    /// </summary>
    public class HeartbeatInfo
    {
        public Endpoint[] Endpoints { get; set; }

        public UpdateInfo UpdateInfo { get; set; }
    }

    public class Endpoint
    {
        public EndpointType Type { get; set; }

        public string Address { get; set; }
    }

    public enum EndpointType
    {
        Heartbeat,
        Settings
    }

    public class UpdateInfo
    {
        public string Version { get; set; }

        public string Address { get; set; }
    }
}
