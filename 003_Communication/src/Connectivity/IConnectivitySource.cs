using System;
using System.Collections.Generic;
using Communication.DataSource;

namespace Communication.Connectivity
{
    /// <summary>
    /// A connection (a port, a gateway) and the devices connected through it.
    /// </summary>
    public interface IConnectivitySource
    {
        string Id { get; }

        SourceType Type { get; }

        event EventHandler<IDataSource> SourceConnected;

        event EventHandler<IDataSource> SourceDisconnected;

        IEnumerable<IDataSource> ConnectedSources { get; }
    }

    public enum SourceType
    {
        Ethernet
    }
}
