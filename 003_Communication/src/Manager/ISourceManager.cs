using System;
using System.Collections.Generic;
using Communication.Connectivity;

namespace Communication.Manager
{
    /// <summary>
    /// Keeps the connectivity sources of one kind and reports them connected and disconnected.
    /// </summary>
    public interface ISourceManager
    {
        event EventHandler<IConnectivitySource> SourceConnected;

        event EventHandler<IConnectivitySource> SourceDisconnected;

        IEnumerable<IConnectivitySource> ConnectedSources { get; }
    }
}
