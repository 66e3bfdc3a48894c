using System;
using Communication.Contract.Wcf.DataSources;

namespace Syvilin.Bat.Collector.Core.Service_References.ModbusConnection
{
    /// <summary>
    /// Client of the service's diagnostics: asks whether it is alive; the answer comes to the callbacks'
    /// <see cref="ICommunicationCallback.IsAliveResponse"/>.
    /// </summary>
    public class ModbusDiagnosticWcfClient : BaseWcfSubscriptionClient<ICommunication>
    {
        public ModbusDiagnosticWcfClient(ICommunicationCallback callbacks, string address, Action<string> errorAction = null)
            : base(callbacks, address, errorAction)
        {
        }

        public void CheckIsAlive()
        {
            TrySend(() => Channel.CheckIsAlive());
        }
    }
}
