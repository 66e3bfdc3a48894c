using System.Collections.Generic;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Settings.DataSourceSettings.Modbus
{
    /// <summary>
    /// How the Modbus source manager talks to the scales behind the gateways.
    /// </summary>
    public class ModbusManagerSettings
    {
        public CommunicationParameters CommunicationParameters { get; set; } = new CommunicationParameters
        {
            Protocol = PacketMode.RTU,
            ReplyDelay = 1000,
            Repetitions = 2
        };

        /// <summary>
        /// Names for the scales' uids, the GUI's add-sensor page names a new sensor by them.
        /// </summary>
        public Dictionary<string, string> UidMapping { get; set; }
    }
}
