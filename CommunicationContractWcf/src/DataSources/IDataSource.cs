using System.ServiceModel;
using Services.PublishSubscribe.Contracts;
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
    /// The samples are sent as the kinds of <see cref="TimeSample"/> a scale reports (the known types of TimeSample).
    /// </summary>
    public interface IDataSourceCallback
    {
        [OperationContract(IsOneWay = true)]
        void SampleReaded(TimeSample sample);

        [OperationContract(IsOneWay = true)]
        void Connected(SourceConnectivityInfo device);

        [OperationContract(IsOneWay = true)]
        void Disconnected(SourceConnectivityInfo device);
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
