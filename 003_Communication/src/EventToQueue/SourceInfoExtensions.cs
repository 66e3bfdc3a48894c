using Communication.Connectivity;
using Communication.Connectivity.Modbus;
using Communication.DataSource;
using Communication.DataSource.Modbus;
using Syvilin.Bat.Common.DeviceStatusInfo;

namespace Communication.EventToQueue
{
    public static class SourceInfoExtensions
    {
        /// <summary>
        /// A connect or disconnect of a device of the source, or of the source itself when device is null.
        /// </summary>
        public static SourceConnectivityInfo CreateSourceConnectivityInfo(this IConnectivitySource source, IDataSource device, bool connected)
        {
            return new SourceConnectivityInfo
            {
                Device = new DeviceConnectivityInfo { SensorUid = device?.Id ?? source.Id, Connected = connected }
            };
        }

        public static SourceActivityInfo CreateSourceActivityInfo(this IConnectivitySource source, IModbusDataSource device, bool activated)
        {
            return new SourceActivityInfo
            {
                Port = source.Id,
                Device = new DeviceActivityInfo { Address = device.Address, Activated = activated }
            };
        }
    }
}
