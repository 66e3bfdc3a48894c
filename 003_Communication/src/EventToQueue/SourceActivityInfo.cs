using Communication.DataSource.Modbus;
using Syvilin.Bat.Common;
using Communication.Connectivity.Modbus;
using Communication.Connectivity;

namespace Communication.EventToQueue
{
    /// <summary>
    /// Aktivitätsereigniss eines Geräts.
    /// </summary>
    public class SourceActivityInfo
    {
        /// <summary>
        /// Port für dieses Ereigniss.
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// Modbususe Geräte Adresse, wenn Ereigniss ein Gerät betrifft.
        /// </summary>
        public DeviceActivityInfo Device { get; set; }

    }
}
