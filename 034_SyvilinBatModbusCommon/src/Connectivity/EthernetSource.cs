/*
 * Holds a TCP endpoint for a Modbus link: ParseEndPoint fills Address and PortNumber from a
 * "host:port" string, ToString rebuilds that form, and Dispose closes whatever TcpClient a caller
 * stored in Client.
 */
using System;
using System.Net.Sockets;

namespace Syvilin.Bat.Modbus.Common.Connectivity
{
    public sealed class EthernetSource: IEthernet
    {
        private const char PORT_DELIMITER = ':';

        public string Address { get; set; }

        public int PortNumber { get; set; }

        public TcpClient Client { get; set; }

        public void ParseEndPoint(string hostname)
        {
            int splitIndex = hostname.IndexOf(PORT_DELIMITER);
            if (splitIndex < 0)
            {
                throw new InvalidOperationException($"Host: {hostname} cannot contains port number!");
            }

            Address = hostname.Substring(0, splitIndex);
            string portNumberIndex = hostname.Substring(splitIndex + 1);
            if (!int.TryParse(portNumberIndex, out var portIndex))
            {
                throw new InvalidOperationException($"Invalid port number: {portNumberIndex}");
            }

            PortNumber = portIndex;
        }

        public override string ToString()
        {
            return $"{Address}{PORT_DELIMITER}{PortNumber}";
        }

        /// <summary>
        /// Repeat calls return early because Client is cleared after closing.
        /// </summary>
        public void Dispose()
        {
            if (Client == null)
            {
                return;
            }

            Client.Close();
            Client = null;
            GC.SuppressFinalize(this);
        }
    }
}
