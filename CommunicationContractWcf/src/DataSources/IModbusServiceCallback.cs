using System.ServiceModel;
using Communication.Contract.Wcf.DataContracts.Device;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Syvilin.Bat.Common;

namespace Communication.Contract.Wcf.DataSources
{
    /// <summary>
    /// The Modbus service's news of a scale on a port: activated, deactivated, and the progress of a scan.
    /// </summary>
    public interface IModbusServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void Activated(string portId, string deviceAddress);

        [OperationContract(IsOneWay = true)]
        void Deactivated(string portId, string deviceAddress);

        [OperationContract(IsOneWay = true)]
        void ScanProgress(Percent percent);
    }

    /// <summary>
    /// A scale's configuration, name and version as read from it.
    /// </summary>
    public interface IScaleConfigCallback
    {
        [OperationContract(IsOneWay = true)]
        void DeviceConfiguration(string portId, string deviceAddress, DeviceConfiguration configuration);

        [OperationContract(IsOneWay = true)]
        void DeviceNameRead(string portId, string deviceAddress, string name);

        [OperationContract(IsOneWay = true)]
        void DeviceVersion(string portId, string deviceAddress, DataContracts.Device.Configuration.Enums.DeviceVersion version);
    }

    /// <summary>
    /// A scale's flock as read from it.
    /// </summary>
    public interface IScaleFlockCallback
    {
        [OperationContract(IsOneWay = true)]
        void DeviceFlock(string portId, string deviceAddress, Flock flock);
    }
}
