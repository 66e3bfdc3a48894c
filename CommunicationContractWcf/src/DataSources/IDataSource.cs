using System.ServiceModel;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums;
using Services.PublishSubscribe.Contracts;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.DeviceStatusInfo;
using Syvilin.Bat.Common.Sample.Base;

namespace Communication.Contract.Wcf.DataSources
{
    /// <summary>
    /// The service's data sources: subscribers get the samples and the connects and disconnects.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IDataSourceCallback))]
    public interface IDataSource : ISubscriptionContract
    {
        /// <summary>
        /// Sends the sources and devices connected now as Connected callbacks.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetConnected();

        [OperationContract(IsOneWay = true)]
        void SetDebugMode(bool enable);

        [OperationContract(IsOneWay = true)]
        void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles);
    }

    /// <summary>
    /// The samples are sent as the kinds of <see cref="TimeSample"/> a scale reports (the known types of TimeSample);
    /// the Modbus service's news of a scale (<see cref="IModbusServiceCallback"/>, <see cref="IScaleConfigCallback"/>)
    /// are declared here too, as Mono's WCF calls back only the operations its callback contract declares itself.
    /// </summary>
    public interface IDataSourceCallback
    {
        [OperationContract(IsOneWay = true)]
        void SampleReaded(TimeSample sample);

        [OperationContract(IsOneWay = true)]
        void Connected(SourceConnectivityInfo device);

        [OperationContract(IsOneWay = true)]
        void Disconnected(SourceConnectivityInfo device);

        [OperationContract(IsOneWay = true)]
        void Activated(string portId, string deviceAddress);

        [OperationContract(IsOneWay = true)]
        void Deactivated(string portId, string deviceAddress);

        [OperationContract(IsOneWay = true)]
        void ScanProgress(Percent percent);

        [OperationContract(IsOneWay = true)]
        void DeviceConfiguration(string portId, string deviceAddress, DeviceConfiguration configuration);

        [OperationContract(IsOneWay = true)]
        void DeviceNameRead(string portId, string deviceAddress, string name);

        [OperationContract(IsOneWay = true)]
        void DeviceVersion(string portId, string deviceAddress, DeviceVersion version);
    }

    /// <summary>
    /// The service's diagnostics: is it alive.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ICommunicationCallback))]
    public interface ICommunication : ISubscriptionContract
    {
        [OperationContract(IsOneWay = true)]
        void CheckIsAlive();

        [OperationContract(IsOneWay = true)]
        void GetConnected();
    }

    public interface ICommunicationCallback
    {
        [OperationContract(IsOneWay = true)]
        void IsAliveResponse(bool isAlive);
    }
}
