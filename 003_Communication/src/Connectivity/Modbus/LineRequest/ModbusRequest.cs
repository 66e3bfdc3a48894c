using System.Collections.Generic;
using System.Linq;
using Communication.DataSource.Modbus;

namespace Communication.Connectivity.Modbus.LineRequest
{
    /// <summary>
    /// A request to the device at Address, queued for the line.
    /// </summary>
    public class ModbusRequest
    {
        public byte Address { get; set; }
    }

    public class ModbusReadSamplesRequest : ModbusRequest
    {
    }

    public class ModbusReadStatisticsRequest : ModbusRequest
    {
    }

    public class ModbusReadAllStatisticsRequest : ModbusRequest
    {
    }

    /// <summary>
    /// A command (Get or Set of a <see cref="Bat2Request"/>) with its parameters.
    /// </summary>
    public class ModbusDeviceRequest : ModbusRequest
    {
        public ModbusDeviceRequest(IEnumerable<object> parameters)
        {
            Parameters = parameters?.ToList();
        }

        public Bat2RequestMethod Method { get; set; }

        public Bat2Request Type { get; set; }

        public IEnumerable<object> Parameters { get; }
    }
}
