using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Communication.Contract.Wcf.BindingConstants
{
    /// <summary>
    /// The named-pipe binding and addresses of the ModbusSensors service's endpoints on this PC.
    /// </summary>
    public static class ServiceNetPipeBindingConstants
    {
        public const string ModbusPipeAddress = "net.pipe://localhost/ModbusSensorsService/Modbus";
        public const string ModbusPipeDiagnosticAddress = "net.pipe://localhost/ModbusSensorsService/ModbusDiagnostic";
        public const string WebApiPipeAddress = "net.pipe://localhost/ModbusSensorsService/WebApi";

        public static Binding NetPipeBinding => new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
        {
            MaxReceivedMessageSize = int.MaxValue
        };
    }
}
