using Communication.Connectivity;
using Communication.Connectivity.Modbus;
using Communication.DataSource;
using Communication.DataSource.Modbus;
using Communication.Manager;
using Communication.Manager.Modbus;
using System;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Mqueue;

namespace Communication.EventToQueue
{
    /// <summary>
    /// Manager für die Events von Datenquellen, die in einer Queue gespeichert werden
    /// </summary>
    public sealed class ManagerEventsToQueue : IDisposable
    {
        public ISourceManager SourceManager { get; }
        private readonly List<IQueue> repositories;
        /// <summary>
        /// Maps each connectivity source to the devices seen connected on it; a source is tracked
        /// only while it has a key here, and every handler below ignores events from sources
        /// without one.
        /// </summary>
        private readonly Dictionary<IConnectivitySource, List<IDataSource>> connectedSources;

        /// <summary>
        /// Erstellt einen Manager zum Speichern der Events von Datenquellen
        /// </summary>
        /// <param name="sourceManager">SourceManager der Datenquellen</param>
        /// <param name="repositories">Ziel für die Datenquellen Events</param>
        public ManagerEventsToQueue(ISourceManager sourceManager, IEnumerable<IQueue> repositories = null)
        {
            SourceManager = sourceManager ?? throw new ArgumentNullException(nameof(sourceManager));
            // The given sequence is copied, so later changes to the caller's collection do not
            // alter the set of target queues.
            this.repositories = (repositories != null) ? new List<IQueue>(repositories) : new List<IQueue>();
            connectedSources = new Dictionary<IConnectivitySource, List<IDataSource>>();

            // Subscribing before replaying the already connected sources leaves no gap; a source
            // reported by both paths is added once thanks to the key check in SourceConnected.
            sourceManager.SourceConnected += SourceConnected;
            sourceManager.SourceDisconnected += SourceDisconnected;

            // bereits existierende Datenquellen zum Remappen bzw. für Statistik holen
            foreach (var source in sourceManager.ConnectedSources)
                SourceConnected(sourceManager, source);
        }

        /// <summary>
        /// Die angegebene Datenquelle wurde erstellt.
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="source">Die erstellte Datenquelle.</param>
        private void SourceConnected(object sender, IConnectivitySource source)
        {
            // A source that is already tracked is skipped, so a repeated connect never subscribes
            // the handlers twice or enqueues a second connection message.
            if (connectedSources.ContainsKey(source)) // falls es diese Quelle bereits gibt, die ausgewählte Datenquelle wurde wieder aktiviert
                return;

            // Setzte die Events
            source.SourceConnected += DataSourceConnected;
            source.SourceDisconnected += DataSourceDisconnected;
            // The key must exist before the replay below, because DataSourceConnected drops
            // devices of sources that are not in the dictionary.
            connectedSources.Add(source, new List<IDataSource>());

            // The source itself is reported as connected (null device) before any of its devices,
            // so queue readers see the source first.
            ConnectionChanged(source, null, true);

            // bereits verbundene Geräte behandeln
            foreach (var device in source.ConnectedSources)
                DataSourceConnected(source, device);

            // Fall für ModbusGerät
            if (!(sender is IModbusSourceManager))
                return;
            // Activation tracking only applies when a Modbus manager reports a Modbus source;
            // other sources get connection and sample events only.
            if (!(source is IModbusConnectivitySource modbusConnectivitySource))
                return;

            // Deaktivieren/aktivieren der Geräte verfolgen
            modbusConnectivitySource.SourceActivated += DataSourceActivated;
            // Already active devices are replayed after subscribing, so each active device is
            // enqueued as activated at least once.
            modbusConnectivitySource.SourceDeactivated += DataSourceDeactivated;

            // bereits aktivierte bzw. deaktivierte Datenquellen holen
            foreach (var dataSource in modbusConnectivitySource.ActiveSources)
                DataSourceActivated(modbusConnectivitySource, dataSource);
        }

        /// <summary>
        /// Ausgewählte Datenquelle wurde deconnectet
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="source">Die Datenquelle.</param>
        private void SourceDisconnected(object sender, IConnectivitySource source)
        {
            // Unknown or already removed sources are ignored, which makes a second disconnect or a
            // Dispose after a disconnect harmless.
            if (!connectedSources.ContainsKey(source))
                return;

            // Events entfernen
            source.SourceConnected -= DataSourceConnected;
            source.SourceDisconnected -= DataSourceDisconnected;

            // Liste der aktiven Sensoren der Quelle erstellen und Disconnected auslösen für gemerkte Sensoren
            // Entfernung der aktiven Sensoren ist in eigener Funktion sodass man in dieser nicht die Liste bearbeitet die gerade durchlaufen wird
            var sensors = connectedSources[source].ToList();
            // The loop runs over a copy because DataSourceDisconnected removes each device from
            // the stored list.
            foreach (var sensor in sensors)
                DataSourceDisconnected(source, sensor);

            // gemerkte Werte entfernen
            connectedSources.Remove(source);
            // The key is removed only after the devices are reported, since DataSourceDisconnected
            // needs the key; the source itself is reported last, mirroring the connect order.
            ConnectionChanged(source, null, false);

            // Fall für ModbusGerät
            if (!(sender is IModbusSourceManager))
                return;
            if (!(source is IModbusConnectivitySource modbusConnectivitySource))
                return;

            // Datenquellen deaktivieren/aktivieren events entfernen
            modbusConnectivitySource.SourceActivated -= DataSourceActivated;
            modbusConnectivitySource.SourceDeactivated -= DataSourceDeactivated;

            // After unsubscribing, the still active devices are reported as deactivated directly,
            // so queues see a deactivation for each of them.
            foreach (var dataSource in modbusConnectivitySource.ActiveSources)
                ActivationChanged(modbusConnectivitySource, dataSource, false);
        }

        /// <summary>
        /// Die gewünschte Datenquelle wurden erstellt.
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="e">Aufrufparameter.</param>
        private void DataSourceConnected(object sender, IDataSource e)
        {
            if (!(sender is IConnectivitySource source) || !connectedSources.ContainsKey(source))
                return;

            connectedSources[source].Add(e);
            // Samples from the device are forwarded to the queues unchanged as long as this
            // subscription lasts.
            e.NewSourceData += Action;

            ConnectionChanged(source, e, true);
        }

        /// <summary>
        /// Eine Datenquelle wurde deconnectet
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="e">Aufrufparameter.</param>
        private void DataSourceDisconnected(object sender, IDataSource e)
        {
            if (!(sender is IConnectivitySource source) || !connectedSources.ContainsKey(source))
                return;

            // Unsubscribing comes first so that no further samples of this device are enqueued
            // after its disconnect message.
            e.NewSourceData -= Action;

            connectedSources[source].Remove(e);
            ConnectionChanged(source, e, false);
        }

        /// <summary>
        /// Läutet Event aus, für Verbindungszustands-Änderung.
        /// </summary>
        /// <param name="source">Datenquelle.</param>
        /// <param name="dataSource">Betroffene Datenquelle.</param>
        /// <param name="connected">Neuer Zustand.</param>
        private void ConnectionChanged(IConnectivitySource source, IDataSource dataSource, bool connected)
        {
            if (source == null)
                return;

            // A null dataSource produces the info for the source as a whole rather than for one
            // device.
            var info = source.CreateSourceConnectivityInfo(dataSource, connected);

            Action(source, info);
        }

        /// <summary>
        /// Die Datenquelle wurde aktiviert.
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="dataSource">Die Datenquelle.</param>
        private void DataSourceActivated(object sender, IModbusDataSource dataSource)
        {
            if (!(sender is IModbusConnectivitySource source) || !connectedSources.ContainsKey(source))
                return;

            ActivationChanged(source, dataSource, true);
        }
        /// <summary>
        /// Die Datenquelle wurde deaktiviert.
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="e">Aufrufparameter.</param>
        private void DataSourceDeactivated(object sender, IModbusDataSource e)
        {
            if (!(sender is IModbusConnectivitySource source) || !connectedSources.ContainsKey(source))
                return;

            ActivationChanged(source, e, false);
        }

        /// <summary>
        /// Läutet Event aus, für Aktivitäts-Änderung.
        /// </summary>
        /// <param name="source">Datenquelle.</param>
        /// <param name="dataSource">Betroffene Datenquelle.</param>
        /// <param name="activated">Neuer Zustand.</param>
        private void ActivationChanged(IConnectivitySource source, IModbusDataSource dataSource, bool activated)
        {
            if (source == null || dataSource == null)
                return;

            var info = source.CreateSourceActivityInfo(dataSource, activated);

            Action(source, info);
        }


        /// <summary>
        /// Event speichern in allen Queues
        /// </summary>
        /// <param name="sender">Sender des Events.</param>
        /// <param name="e">Das auszuwertende Event.</param>
        private void Action(object sender, object e)
        {
            // Every event goes to all registered queues with normal priority; with no queues it is
            // dropped.
            foreach (var repository in repositories)
                repository.Enqueue(e, Priority.Normal);
        }

        /// <summary>
        /// hinzufügen einer Queue für die Daten
        /// </summary>
        /// <param name="repository"></param>
        public void Add(IQueue repository)
        {
            // Null and duplicates are rejected, so one queue never receives the same event twice.
            if (repository == null || repositories.Contains(repository))
                return;

            repositories.Add(repository);
        }

        /// <summary>
        /// Entfernen einer Queue für Statistik Daten
        /// </summary>
        /// <param name="repository"></param>
        public void Remove(IQueue repository)
        {
            if (repository == null || !repositories.Contains(repository))
                return;

            repositories.Remove(repository);
        }

        /// <summary>
        /// Gibt die Objektressourcen frei.
        /// </summary>
        public void Dispose()
        {
            // Disconnecting every tracked source unsubscribes all device and activation handlers
            // and enqueues the disconnect messages; the keys are copied because SourceDisconnected
            // removes them.
            foreach (var source in connectedSources.Keys.ToList())
                SourceDisconnected(SourceManager, source);

            // Detaching from the manager last keeps it from adding new sources while the others
            // are being torn down.
            SourceManager.SourceConnected -= SourceConnected;
            SourceManager.SourceDisconnected -= SourceDisconnected;
        }

        /// <summary>
        /// Gibt eine Kopie der Liste der Queues zurück.
        /// </summary>
        public IEnumerable<IQueue> GetRepositories()
        {
            // A copy is returned so callers cannot change the registered queues except through Add
            // and Remove.
            return repositories.ToList();
        }

    }
}
