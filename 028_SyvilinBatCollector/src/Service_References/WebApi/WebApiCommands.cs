using System;
using System.Collections.Generic;
using System.Linq;
using Communication.Contract.Wcf.BindingConstants;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;
using Communication.Contract.Wcf.WebApi;
using Syvilin.Bat.Collector.Core.Service_References;

namespace Syvilin.Bat.Collector.Service_References.WebApi
{
    /// <summary>
    /// The GUI's client of the service's cloud connection: sends the login and the requests for the connections
    /// and the locations; the service's answers come to the callbacks (the connection is kept, the locations told).
    /// </summary>
    public class WebApiCommands : BaseWcfSubscriptionClient<IWebApiConnection>, IWebApiCommands, IServiceCommands
    {
        private readonly WebApiCallbacks callbacks;
        private readonly ServiceClientErrors errors;

        public WebApiCommands(string address = ServiceNetPipeBindingConstants.WebApiPipeAddress, Action<string> errorAction = null)
            : this(new WebApiCallbacks(), address, new ServiceClientErrors(errorAction))
        {
        }

        private WebApiCommands(WebApiCallbacks callbacks, string address, ServiceClientErrors errors)
            : base(callbacks, address, errors.Report)
        {
            this.callbacks = callbacks;
            this.errors = errors;
            Address = address;
            callbacks.LocationsRead += (sender, locations) => LocationsRead?.Invoke(this, locations);
        }

        public string Address { get; }

        public event EventHandler<IEnumerable<global::Bat.Api.Models.Location>> LocationsRead;

        public Func<WebApiConnectionInfo, bool> ChangeServerConnection => info => Send(() => Channel.ChangeServerConnection(info));

        public Func<bool> GetExistingConnectionsRequest => () => Send(() => Channel.GetExistingConnectionsRequest());

        public Func<WebApiConnectionInfo> GetConnectionInfo => () => callbacks.Connection;

        public Func<bool> GetLocationsRequest => () => Send(() => Channel.GetLocationsRequest());

        public Func<DeviceNotification, bool> SyncDevice => device => Send(() => Channel.SyncDevice(device));

        public bool Connect(string address)
        {
            errors.Failed = false;
            Subscribe();
            return !errors.Failed && GetExistingConnectionsRequest();
        }

        /// <summary>
        /// Unsubscribes; the service's connection is no longer known.
        /// </summary>
        public bool Disconnect(string address)
        {
            errors.Failed = false;
            Unsubscribe();
            callbacks.Connection = null;
            return !errors.Failed;
        }

        private bool Send(Action action)
        {
            errors.Failed = false;
            TrySend(action);
            return !errors.Failed;
        }
    }

    /// <summary>
    /// The cloud connection's callbacks: the service's connection (the first of the existing ones, or the changed
    /// one) and the locations.
    /// </summary>
    public class WebApiCallbacks : IWebApiConnectionCallbacks
    {
        public WebApiConnectionInfo Connection { get; set; }

        public event EventHandler<IEnumerable<global::Bat.Api.Models.Location>> LocationsRead;

        public void ExistingConnections(IEnumerable<WebApiConnectionInfo> connections) => Connection = connections?.FirstOrDefault();

        public void ConnectionStatusChanged(WebApiConnectionInfo webApiConnectionInfo) => Connection = webApiConnectionInfo;

        public void ExistingLocations(IEnumerable<global::Bat.Api.Models.Location> locations) => LocationsRead?.Invoke(this, locations);
    }
}
