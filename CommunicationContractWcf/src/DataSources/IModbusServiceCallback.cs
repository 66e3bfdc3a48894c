using System.ServiceModel;
using Communication.Contract.Wcf.DataContracts.Device;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Syvilin.Bat.Common;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Communication.Contract.Wcf.DataSources
{
    /// <summary>
    /// The service's Modbus data sources with their commands: the gateways (sources), a scan of gateways for scales
    /// at addresses, the scales' activation, a gateway's communication parameters, and a scale's name and
    /// configuration. The answers come by the callbacks; a scale is "source-address" by its uid.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IDataSourceCallback))]
    public interface IModbusService : IDataSource
    {
        [OperationContract(IsOneWay = true)]
        void AddSource(string source);

        [OperationContract(IsOneWay = true)]
        void RemoveSource(string source);

        [OperationContract(IsOneWay = true)]
        void Scan(string[] sources, byte[] addresses);

        /// <summary>
        /// Returns once the scales are activated and kept in the settings.
        /// </summary>
        [OperationContract]
        void ActivateDevices(string source, string[] uids);

        /// <summary>
        /// Returns once the scales are deactivated and gone from the settings.
        /// </summary>
        [OperationContract]
        void DeactivateDevices(string source, string[] uids);

        [OperationContract(IsOneWay = true)]
        void ChangeCommunicationParameters(string source, CommunicationParameters parameters);

        [OperationContract(IsOneWay = true)]
        void GetDeviceName(string source, byte address);

        [OperationContract(IsOneWay = true)]
        void ChangeDeviceName(string source, byte address, string name);

        [OperationContract(IsOneWay = true)]
        void GetDeviceConfiguration(string source, byte address);
    }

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
