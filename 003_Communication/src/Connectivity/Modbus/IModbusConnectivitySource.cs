using System;
using System.Collections.Generic;
using Communication.DataSource.Modbus;

namespace Communication.Connectivity.Modbus
{
    /// <summary>
    /// A Modbus line; its devices are also activated (read periodically) and deactivated.
    /// </summary>
    public interface IModbusConnectivitySource : IConnectivitySource
    {
        event EventHandler<IModbusDataSource> SourceActivated;

        event EventHandler<IModbusDataSource> SourceDeactivated;

        IEnumerable<IModbusDataSource> ActiveSources { get; }
    }

    /// <summary>
    /// A device's activity: its Modbus address and whether it is read now.
    /// </summary>
    public class DeviceActivityInfo
    {
        public byte Address { get; set; }

        public bool Activated { get; set; }
    }

    /// <summary>
    /// A device's answer to a queued command.
    /// </summary>
    public class ModbusResponse
    {
        public ModbusResponse(Bat2Request request, object data)
        {
            Request = request;
            Data = data;
        }

        public Bat2Request Request { get; }

        public object Data { get; }
    }
}
