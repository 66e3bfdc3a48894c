/*
 * Keeps the list of data sources currently connected through a connectivity source and raises
 * SourceConnected or SourceDisconnected as that list changes. Derived classes report changes
 * through OnSourceConnected and OnSourceDisconnected, and ConnectedSources exposes the same live
 * list, not a copy.
 */
using System;
using System.Collections.Generic;
using Communication.DataSource;

namespace Communication.Connectivity
{
    public abstract class ConnectivitySource : IConnectivitySource
    {
        private readonly SourceType type;
        /// <summary>Drží seznam připojených datových zdrojů</summary>
        private readonly List<IDataSource> connectedDataSources;

        public SourceType Type => type;
        public string Id { get; private set; }

        protected ConnectivitySource(string id, SourceType type)
        {
            this.type = type;
            this.connectedDataSources = new List<IDataSource>();
            Id = id;
        }

        #region INTERFACE

        public event EventHandler<IDataSource> SourceConnected;
        public event EventHandler<IDataSource> SourceDisconnected;
        public IEnumerable<IDataSource> ConnectedSources => connectedDataSources;

        #endregion

        protected virtual void OnSourceConnected(IDataSource e)
        {
            // A duplicate connect is ignored, so each source is in the list at most once and the
            // event fires only when the list actually grows.
            if (connectedDataSources.Contains(e))
                return;
            connectedDataSources.Add(e);
            SourceConnected?.Invoke(this, e);
        }

        protected virtual void OnSourceDisconnected(IDataSource e)
        {
            // Disconnecting a source that is not in the list does nothing and raises no event.
            if (!connectedDataSources.Contains(e))
                return;
            connectedDataSources.Remove(e);
            SourceDisconnected?.Invoke(this, e);
        }
    }
}
