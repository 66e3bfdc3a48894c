using System.Collections.Generic;
using Settings.DeviceSettings.SourceSettings;

namespace Settings.DeviceSettings
{
    /// <summary>
    /// The configured devices: the Modbus gateways on Ethernet with the scales behind each.
    /// </summary>
    public class DeviceSettingsTree
    {
        public List<EthernetSourceSettings> EthernetSources { get; set; } = new List<EthernetSourceSettings>();
    }
}
