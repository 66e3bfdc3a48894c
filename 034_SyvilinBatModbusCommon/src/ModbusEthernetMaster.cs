/*
 * Builds a Modbus master that frames RTU or ASCII packets over a TCP connection described by an
 * IEthernet. The static helpers run before the base constructor: the client is connected first,
 * the NModbus master is wrapped around it, and transport settings are applied last.
 * SetCommunicationParameters later reapplies settings to the same transport without reconnecting.
 */
using System.Net.Sockets;
using NModbus;
using NModbus.IO;
using Syvilin.Bat.Modbus.Common.Connectivity;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Syvilin.Bat.Modbus.Common
{
    public class ModbusEthernetMaster : ModbusMaster
    {
        private readonly IEthernet source;

        public ModbusEthernetMaster(IEthernet source, CommunicationParameters communicationParams, int maximumPacketRegisters)
            : base(CreateModbusMasterOnEthernet(source, communicationParams), maximumPacketRegisters)
        {
            this.source = source;
        }

        public override string SourceInfo()
        {
            return source.ToString();
        }

        private static IModbusMaster CreateModbusMasterOnEthernet(IEthernet device, CommunicationParameters communicationParams)
        {
            OpenClient(ref device);
            var result = CreateModbusMaster(communicationParams.Protocol, device.Client);
            SetModbusMasterParameters(result, communicationParams);
            return result;
        }

        /// <summary>
        /// Only RTU and ASCII are supported; any other PacketMode value, such as a cast integer,
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static IModbusMaster CreateModbusMaster(PacketMode protocol, TcpClient client)
        {
            IModbusMaster result;
            var factory = new ModbusFactory();
            var adapter = new TcpClientAdapter(client);
            if (protocol == PacketMode.RTU)
            {
                result = factory.CreateRtuMaster(adapter);
            }
            else if (protocol == PacketMode.ASCII)
            {
                result = factory.CreateAsciiMaster(adapter);
            }
            else
            {
                throw new System.ArgumentOutOfRangeException(nameof(protocol));
            }

            return result;
        }

        /// <summary>
        /// ReplyDelay becomes both read and write timeout and Repetitions the retry count, with a
        /// fixed 300 ms pause between retries and slave-busy replies counted against the same
        /// retries.
        /// </summary>
        private static void SetModbusMasterParameters(IModbusMaster master, CommunicationParameters communicationParams)
        {
            if (master.Transport != null)
            {
                master.Transport.ReadTimeout = communicationParams.ReplyDelay;
                master.Transport.WriteTimeout = communicationParams.ReplyDelay;
                master.Transport.Retries = communicationParams.Repetitions;
                master.Transport.SlaveBusyUsesRetryCount = true;
                master.Transport.WaitToRetryMilliseconds = 300;
            }
        }

        /// <summary>
        /// Closes any previous client before connecting; the TcpClient constructor connects
        /// synchronously and throws if the host refuses or cannot be resolved.
        /// </summary>
        private static void OpenClient(ref IEthernet device)
        {
            CloseClient(device);
            // Linger on with a zero timeout makes Close drop the connection at once instead of
            // waiting for unsent data.
            var noLinger = new LingerOption(true, 0);
            device.Client = new TcpClient(device.Address, device.PortNumber) { LingerState = noLinger };
        }

        private static void CloseClient(IEthernet device)
        {
            try
            {
                if (device.Client != null)
                {
                    device.Client.Close();
                    device.Client = null;
                }
            }
            catch (System.Exception ex)
            {
                logger.Warn(ex, "Closing ethernet client failed.");
            }
        }

        /// <summary>
        /// Protocol is not reapplied here, because framing is fixed when the master is created.
        /// </summary>
        public override void SetCommunicationParameters(CommunicationParameters communicationParams)
        {
            SetModbusMasterParameters(this.Master, communicationParams);
        }
    }
}
