namespace Syvilin.Bat.Collector.Models
{
    /// <summary>
    /// A device by its source (the gateway "host:port") and its address on it; its uid is "source-address".
    /// </summary>
    public class DeviceIdentification
    {
        public string Source { get; set; }

        public string Address { get; set; }

        public string Uid => $"{Source}-{Address}";
    }
}
