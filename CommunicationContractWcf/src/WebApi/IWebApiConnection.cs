using System.Collections.Generic;
using System.ServiceModel;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;
using Services.PublishSubscribe.Contracts;

namespace Communication.Contract.Wcf.WebApi
{
    /// <summary>
    /// The service's cloud connection: log in, read the connections and locations, synchronize a device.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IWebApiConnectionCallbacks))]
    public interface IWebApiConnection : ISubscriptionContract
    {
        [OperationContract(IsOneWay = true)]
        void ChangeServerConnection(WebApiConnectionInfo webApiConnectionInfo);

        /// <summary>
        /// The answer arrives as ExistingConnections; the call itself returns nothing.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetExistingConnectionsRequest();

        [OperationContract(IsOneWay = true)]
        void SyncDevice(DeviceNotification device);

        /// <summary>
        /// The answer arrives as ExistingLocations.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetLocationsRequest();
    }

    /// <summary>
    /// The answers to the one-way requests of IWebApiConnection go only to clients that subscribed
    /// through ISubscriptionContract.
    /// </summary>
    public interface IWebApiConnectionCallbacks
    {
        [OperationContract(IsOneWay = true)]
        void ExistingConnections(IEnumerable<WebApiConnectionInfo> connections);

        [OperationContract(IsOneWay = true)]
        void ConnectionStatusChanged(WebApiConnectionInfo webApiConnectionInfo);

        [OperationContract(IsOneWay = true)]
        void ExistingLocations(IEnumerable<Bat.Api.Models.Location> locations);
    }
}
