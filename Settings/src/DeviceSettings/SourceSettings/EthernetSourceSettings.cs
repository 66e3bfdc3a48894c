using System;
using System.Collections.Generic;

namespace Settings.DeviceSettings.SourceSettings
{
    /// <summary>
    /// A Modbus gateway ("host:port") and the scales behind it.
    /// </summary>
    public class EthernetSourceSettings
    {
        public string Address { get; set; }

        public List<ModbusDeviceSettings> Devices { get; set; } = new List<ModbusDeviceSettings>();
    }

    /// <summary>
    /// A scale at a Modbus address; its uid is "&lt;gateway address&gt;-&lt;Modbus address&gt;". Guid is its id in the
    /// cloud once it is synchronized.
    /// </summary>
    public class ModbusDeviceSettings
    {
        public byte Address { get; set; }

        public string Name { get; set; }

        public Guid? Guid { get; set; }

        public DateTime? Synchronized { get; set; }
    }
}
