using System.ServiceModel;
using Communication.Contract.Wcf.DataSources;
using Communication.Manager;
using Syvilin.Mqueue;

namespace ServiceCommon.Wcf.Modbus
{
    /// <summary>
    /// The Modbus data sources' WCF service: samples and connects from the queue to the subscribers;
    /// LastAction tells the diagnostic service when it last published.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ModbusWcfService : BaseDataSourceCallback<IDataSourceCallback>
    {
        public ModbusWcfService(IProcessQueue processQueue, ISourceManager sourceManager, Settings.Core.IDiagnostic diagnosticSetup)
            : base(processQueue, sourceManager, diagnosticSetup)
        {
        }
    }
}
