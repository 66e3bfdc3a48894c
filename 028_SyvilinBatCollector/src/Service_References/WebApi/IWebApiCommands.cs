/*
 * Exposes web API operations as delegate properties: changing the server connection, requesting
 * existing connections and locations, reading the connection info, and syncing a device
 * notification. Locations are delivered through the LocationsRead event.
 */
using System;
using System.Collections.Generic;
using Bat.Api.Models;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device;

namespace Syvilin.Bat.Collector.Service_References.WebApi
{
    public interface IWebApiCommands
    {
        Func<WebApiConnectionInfo, bool> ChangeServerConnection { get; }

        Func<bool> GetExistingConnectionsRequest { get; }

        Func<WebApiConnectionInfo> GetConnectionInfo { get; }

        Func<bool> GetLocationsRequest { get; }

        /// <summary>
        /// Adds, updates or deletes a device in the cloud.
        /// </summary>
        Func<DeviceNotification, bool> SyncDevice { get; }

        event EventHandler<IEnumerable<global::Bat.Api.Models.Location>> LocationsRead;
    }
}
