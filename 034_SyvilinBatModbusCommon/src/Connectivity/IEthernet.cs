/*
 * Endpoint contract: read-only address and port, plus a replaceable TcpClient released on Dispose.
 */
using System;
using System.Net.Sockets;

namespace Syvilin.Bat.Modbus.Common.Connectivity
{
    public interface IEthernet: IDisposable
    {
        string Address { get; }
        int PortNumber { get; }
        TcpClient Client { get; set; }
    }
}
