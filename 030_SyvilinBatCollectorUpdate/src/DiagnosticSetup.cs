/*
 * Implements several service callback contracts at once, but only the liveness reply does
 * anything: IsAliveResponse passes its flag to the IsAliveStatus event. Every other callback
 * throws NotSupportedException. An instance therefore fits only a connection that delivers
 * liveness answers. Any other notification sent to it fails inside the callback that receives it.
 */
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.DeviceStatusInfo;
using Syvilin.Bat.Common.Sample.Base;
using System;
using Communication.Contract.Wcf.DataSources;


namespace Syvilin.Bat.Collector.Update
{
    /// <inheritdoc cref="IModbusServiceCallback"/>
    /// <inheritdoc cref="IDataSourceCallback"/>
    /// <inheritdoc cref="IScaleConfigCallback"/>
    /// <inheritdoc cref="IScaleFlockCallback"/>
    /// <inheritdoc cref="ICommunicationCallback"/>
    public class DiagnosticSetup : IModbusServiceCallback, IDataSourceCallback, IScaleConfigCallback, IScaleFlockCallback, ICommunicationCallback
    {
        public event EventHandler<bool> IsAliveStatus;

        public void IsAliveResponse(bool isAlive)
        {
            // The null-conditional call drops a reply that arrives before anyone has subscribed.
            // Handlers run synchronously on the thread that delivers the callback, before
            // IsAliveResponse returns.
            IsAliveStatus?.Invoke(this, isAlive);
        }

        public void Activated(string portId, string deviceAddress)
        {
            // Throwing rather than ignoring makes an unexpected activation notice visible to the
            // caller instead of losing it silently.
            throw new NotSupportedException();
        }

        public void Connected(SourceConnectivityInfo device)
        {
            throw new NotSupportedException();
        }

        public void Deactivated(string portId, string deviceAddress)
        {
            throw new NotSupportedException();
        }

        public void DeviceConfiguration(string portId, string deviceAddress, Communication.Contract.Wcf.DataContracts.Device.Configuration.DeviceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        public void DeviceFlock(string portId, string deviceAddress, Communication.Contract.Wcf.DataContracts.Device.Flock flock)
        {
            throw new NotSupportedException();
        }

        public void DeviceNameRead(string portId, string deviceAddress, string name)
        {
            throw new NotSupportedException();
        }

        public void DeviceVersion(string portId, string deviceAddress, Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums.DeviceVersion version)
        {
            throw new NotSupportedException();
        }

        public void Disconnected(SourceConnectivityInfo device)
        {
            throw new NotSupportedException();
        }

        public void SampleReaded(TimeSample sample)
        {
            throw new NotSupportedException();
        }

        public void ScanProgress(Percent percent)
        {
            throw new NotSupportedException();
        }
    }
}
