/*
 * Relays data-source events from a process queue to WCF subscribers and records when the last one
 * went out. The constructor registers handlers for TimeSample and SourceConnectivityInfo items.
 * When the queue hands one over, the handler calls SampleReaded, Connected or Disconnected. Each
 * of these stamps LastAction and passes the item to Publish under its own method name.
 * GetConnected lets a new subscriber catch up: it enqueues the current state of every connected
 * source instead of publishing it directly, so that state takes the same queue path as live
 * events.
 */
using Communication.Connectivity;
using Communication.Connectivity.Modbus;
using Communication.DataSource.Modbus;
using Communication.Contract.Wcf.DataSources;
using Communication.EventToQueue;
using Communication.Manager;
using Services.PublishSubscribe;
using System;
using System.Linq;
using System.ServiceModel;
using Syvilin.Bat.Common.DeviceStatusInfo;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Mqueue;

namespace ServiceCommon.Wcf
{
    /// <summary>
    /// WCF keeps one instance for all clients and runs one call at a time, so the queue handlers
    /// and LastAction are shared by every subscriber.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class BaseDataSourceCallback<C> : SubscriptionManager<C>, IDataSource
        where C : class, IDataSourceCallback
    {
        private readonly IProcessQueue processQueue;
        private readonly ISourceManager sourceManager;
        private readonly Settings.Core.IDiagnostic diagnosticSetup;

        public BaseDataSourceCallback(
            IProcessQueue processQueue,
            ISourceManager sourceManager,
            Settings.Core.IDiagnostic diagnosticSetup)
        {
            this.processQueue = processQueue;
            this.sourceManager = sourceManager;
            this.diagnosticSetup = diagnosticSetup;

            processQueue.AddProcessing<TimeSample>(NewSample);
            processQueue.AddProcessing<SourceConnectivityInfo>(OnConnectionChanged);
            // Seeds LastAction with the construction time, so it holds a real value before any
            // event arrives.
            SetLastAction();
        }

        public DateTimeOffset LastAction { get; private set; }

        protected void SetLastAction()
        {
            // Local time with offset, which readers compare against DateTimeOffset.Now.
            LastAction = DateTimeOffset.Now;
        }

        private bool OnConnectionChanged(SourceConnectivityInfo arg)
        {
            // The device's connected flag alone picks which callback is published.
            if (arg.Device.Connected)
                Connected(arg);
            else
                Disconnected(arg);
            return true;
        }

        private bool NewSample(TimeSample arg)
        {
            SampleReaded(arg);
            return true;
        }

        public void SampleReaded(TimeSample sample)
        {
            SetLastAction();
            Publish(nameof(SampleReaded), sample);
        }

        public void Connected(SourceConnectivityInfo device)
        {
            SetLastAction();
            Publish(nameof(Connected), device);
        }

        public void Disconnected(SourceConnectivityInfo device)
        {
            SetLastAction();
            Publish(nameof(Disconnected), device);
        }

        public void GetConnected()
        {
            foreach (IConnectivitySource source in sourceManager.ConnectedSources)
            {
                // A null device with true describes the source itself, and its connected devices
                // follow one entry each.
                processQueue.Enqueue(source.CreateSourceConnectivityInfo(null, true));

                foreach (var device in source.ConnectedSources)
                {
                    processQueue.Enqueue(source.CreateSourceConnectivityInfo(device, true));
                }

                // The active scales of a Modbus source follow as activations.
                foreach (var device in (source as IModbusConnectivitySource)?.ActiveSources ?? Enumerable.Empty<IModbusDataSource>())
                    processQueue.Enqueue(source.CreateSourceActivityInfo(device, true));
            }
        }

        public void SetDebugMode(bool enable)
        {
            diagnosticSetup.SetDebugMode(enable);
        }

        public void SendFeedback(string feedbackFileName, string message, bool includeDiagnosticFiles)
        {
            diagnosticSetup.SendFeedback(feedbackFileName, message, includeDiagnosticFiles);
        }
    }
}
