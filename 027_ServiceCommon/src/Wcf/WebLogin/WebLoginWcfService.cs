/*
 * Bridges WCF clients to the web API connections and the device queues. Connectivity events raised
 * by each connection are forwarded to subscribers through ConnectionStatusChanged. Request methods
 * gather data from the connections and publish it through ExistingConnections or
 * ExistingLocations, while SyncDevice pushes a device notification into every queue. Login changes
 * go only to the first connection.
 */
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;
using Communication.Contract.Wcf.WebApi;
using Repository.Web.WebApi;
using Services.PublishSubscribe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Syvilin.Mqueue;

namespace ServiceCommon.Wcf.WebLogin
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class WebLoginWcfService : SubscriptionManager<IWebApiConnectionCallbacks>, IWebApiConnection
    {
        private readonly IEnumerable<IWebApi> webApiConnections;
        private readonly IEnumerable<IQueue> queues;

        public WebLoginWcfService(IEnumerable<IWebApi> connections, IEnumerable<IQueue> queues)
        {
            // Null arguments become empty lists, so every later loop over them does nothing.
            connections = connections ?? new List<IWebApi>();
            this.queues = queues ?? new List<IQueue>();

            // ToList fixes the set of connections, so the instances subscribed here are the same
            // ones later queried and logged into.
            webApiConnections = connections.ToList();
            foreach (var connection in webApiConnections)
            {
                connection.ConnectivityStatusChanged += WebApiConnection_ConnectivityStatusChanged;
            }
        }

        private void WebApiConnection_ConnectivityStatusChanged(object sender, WebApiConnectionInfo e)
        {
            if (!(sender is IWebApi))
                return;

            ConnectionStatusChanged(e);
        }

        /// <summary>
        /// Async void: a failed login is caught here and not reported to the WCF caller, and the
        /// call returns before login completes.
        /// </summary>
        public async void ChangeServerConnection(WebApiConnectionInfo webApiConnectionInfo)
        {
            if (webApiConnectionInfo == null)
                return;

            // Only the first connection, in the order given to the constructor, receives the
            // login, and with no connections the request is ignored.
            var first = webApiConnections.FirstOrDefault();
            if (first == null)
                return;
            try
            {
                await first.LoginAsync(webApiConnectionInfo);
            }
            catch (Exception)
            {
                // No caller can observe the result of an async void method.
            }
        }

        public void GetExistingConnectionsRequest()
        {
            // Select is lazy, so each ConnectionInfo is read when the sequence is enumerated, not
            // at this call.
            ExistingConnections(webApiConnections.Select(s => s.ConnectionInfo));
        }

        public void ExistingConnections(IEnumerable<WebApiConnectionInfo> connections)
        {
            Publish(nameof(ExistingConnections), connections);
        }

        public void ConnectionStatusChanged(WebApiConnectionInfo webApiConnectionInfo)
        {
            Publish(nameof(ConnectionStatusChanged), webApiConnectionInfo);
        }

        public void SyncDevice(DeviceNotification device)
        {
            foreach (var queue in queues)
            {
                // The same notification object goes to each queue at normal priority.
                queue.Enqueue(device, Priority.Normal);
            }
        }

        public void ExistingLocations(IEnumerable<Bat.Api.Models.Location> locations)
        {
            Publish(nameof(ExistingLocations), locations);
        }

        public void GetLocationsRequest()
        {
            var locations = new List<Bat.Api.Models.Location>();
            foreach (var connection in webApiConnections)
            {
                // Blocks on each connection in turn. An exception from any one leaves the method
                // before ExistingLocations runs, so nothing is published. With no connections, an
                // empty list is published.
                var locs = connection.GetLocationsAsync().GetAwaiter().GetResult();
                locations.AddRange(locs);
            }

            ExistingLocations(locations);
        }
    }
}
