/*
 * Discovers gateways and reports each one as an endpoint on fixed port 10001, ignoring the MAC;
 * the call blocks for the discovery window.
 */
using System;
using System.Net;
using Syvilin.Bat.Modbus.Common.Discovery;

namespace Syvilin.Bat.Modbus.Common
{
    public static class ModbusEthernetGateway
    {
        const int GnomeDefaultPort = 10001;

        public static void Discover(Action<IPEndPoint> onDiscovered)
        {
            var gateways = new Lantronix();
            gateways.Discover((mac, ip) =>
            {
                onDiscovered?.Invoke(new IPEndPoint(ip, GnomeDefaultPort));
            });
        }
    }
}
