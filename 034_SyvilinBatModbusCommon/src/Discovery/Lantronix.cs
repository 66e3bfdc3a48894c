/*
 * Finds gateways on the local networks by broadcasting a fixed UDP query and turning replies into
 * a MAC address and sender IP. Discover sends the query from every IPv4 address of each active
 * non-loopback interface, arms an asynchronous receive on each socket, and blocks while
 * ReceiveCallback re-arms until the window runs out. LantronixMessages supplies the target
 * address, port and query bytes, and validates each reply. After the wait, Discover disposes all
 * sockets, ending any receive still outstanding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Syvilin.Bat.Modbus.Common.Discovery
{
    /// <summary>
    /// Per-socket context passed through BeginReceive, so the callback knows its client, when
    /// discovery started and how long it may keep listening.
    /// </summary>
    class UdpReceiveState
    {
        public UdpClient Client;
        public DateTime Start;
        public int Timeout;
        public Action<PhysicalAddress, IPAddress> OnDeviceDiscovered;
    }

    class Lantronix
    {
        static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lazy iterator: each socket is created and the query sent only as the caller enumerates,
        /// which is why Discover forces it with ToList before listening.
        /// </summary>
        static IEnumerable<UdpClient> SendBroadcast(byte[] data, int port)
        {
            var actives = NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.OperationalStatus == OperationalStatus.Up
                && ni.SupportsMulticast
                                                                               && ni.GetIPProperties().GetIPv4Properties() != null
                                                                               && ni.GetIPProperties().GetIPv4Properties().Index != NetworkInterface.LoopbackInterfaceIndex);
            foreach (var adapter in actives)
            {
                var properties = adapter.GetIPProperties();
                IPv4InterfaceProperties interfaceProperties = properties.GetIPv4Properties();
                int index = interfaceProperties.Index;
                var unicastIPAddressInformations = properties.UnicastAddresses.Where(uip => uip.Address.AddressFamily == AddressFamily.InterNetwork);
                foreach (UnicastIPAddressInformation ip in unicastIPAddressInformations)
                {
                    // Binding to one local address with port 0 lets the system pick a free port,
                    // and the reply arrives on this same socket.
                    var udp = new UdpClient(new IPEndPoint(ip.Address, 0));
                    udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
                    var ipEndPoint = new IPEndPoint(LantronixMessages.Address, port);

                    udp.Send(data, data.Length, ipEndPoint);
                    yield return udp;
                }
            }
        }

        /// <summary>
        /// Blocks the caller for discoveryTime plus one second; the handler runs on thread-pool
        /// tasks, possibly more than once for a device that answers on several interfaces.
        /// </summary>
        public void Discover(Action<PhysicalAddress, IPAddress> onDeviceDiscovered, int discoveryTime = 2000)
        {
            try
            {
                var connections = SendBroadcast(LantronixMessages.DiscoveryMessage, LantronixMessages.Port).ToList();

                foreach (var connection in connections)
                {
                    var state = new UdpReceiveState
                    {
                        Client = connection,
                        Start = DateTime.Now,
                        Timeout = discoveryTime,
                        OnDeviceDiscovered = onDeviceDiscovered
                    };

                    connection.Client.ReceiveTimeout = discoveryTime;
                    connection.BeginReceive(ReceiveCallback, state);
                }

                Thread.Sleep(discoveryTime + 1000);
                connections.ToList().ForEach(c => c.Dispose());
            }
            catch (Exception ex)
            {
                logger.Warn(ex);
            }
        }

        void ReceiveCallback(IAsyncResult res)
        {
            try
            {

                var state = (UdpReceiveState)res.AsyncState;
                var RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, LantronixMessages.Port);
                // EndReceive overwrites RemoteIpEndPoint with the sender, whose address is
                // reported together with the MAC.
                byte[] data = state.Client.EndReceive(res, ref RemoteIpEndPoint);
                PhysicalAddress mac = LantronixMessages.GetPhysicalAddressFromFirmwareVersionResponse(data);
                if (!mac.Equals(PhysicalAddress.None) && state.OnDeviceDiscovered != null)
                {
                    // Runs the handler on the thread pool so a slow handler does not delay
                    // re-arming the receive.
                    Task.Run(() => state.OnDeviceDiscovered.Invoke(mac, RemoteIpEndPoint.Address));
                }

                // Re-arms with the remaining time: with a 2000 ms window and a reply at 700 ms,
                // the next receive gets 1300 ms.
                int timeAgo = (int)(DateTime.Now - state.Start).TotalMilliseconds;
                if (timeAgo < state.Timeout)
                {
                    state.Client.Client.ReceiveTimeout = state.Timeout - timeAgo;
                    state.Client.BeginReceive(ReceiveCallback, state);
                }

            }
            catch (TimeoutException)
            {
                // this is expected
            }
            catch (Exception x)
            {
                logger.Warn(x, "Receive callback exception");
            }
        }
    }

    static class LantronixMessages
    {
        // SYVILIN_GATEWAY_DISCOVERY=host:port sends the query there instead of the broadcast address
        // and port 30718 (e.g. 127.0.0.1 and the simulated gateway's discovery port).
        static string[] Setting => Environment.GetEnvironmentVariable("SYVILIN_GATEWAY_DISCOVERY")?.Split(':');
        /// <summary>
        /// The environment variable is re-read on each access; a value that splits into exactly two
        /// parts overrides both port and address, and an unparsable part throws, which Discover
        /// catches and logs.
        /// </summary>
        public static int Port => Setting?.Length == 2 ? int.Parse(Setting[1]) : 30718;
        public static IPAddress Address => Setting?.Length == 2 ? IPAddress.Parse(Setting[0]) : IPAddress.Broadcast;
        public static byte[] DiscoveryMessage => new byte[] { 0x00, 0x00, 0x00, 0xf6 };

        /// <summary>
        /// Copies length elements starting at index into a new array; Array.Copy throws if the
        /// range runs past the end.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Returns the first position where pattern occurs, or -1. Array.IndexOf finds candidates
        /// for the first byte, the loop stops once a candidate lies past m (the last start that
        /// still fits the pattern), and the inner loop compares the following bytes.
        /// </summary>
        private static int IndexOf(this byte[] self, byte[] pattern)
        {
            int p = -1;
            int m = self.Length - pattern.Length;
            while ((p = Array.IndexOf(self, pattern[0], p + 1)) <= m && p != -1)
            {
                int i = p;
                for (int k = 1; self[++i] == pattern[k]; ) { if (++k == pattern.Length) return p; }
            }

            return -1;
        }

        public enum PacketType : byte
        {
            NodeReset                   = 0x3,
            FirmwareVersionQuery        = 0xf6,
            FirmwareVersionResponse     = 0xf7,
            SetupRecordQuery            = 0xf8,
            SetupRecordResponse         = 0xf9,
            SetConfigurationCommand     = 0xfa,
            SetConfigurationResponse    = 0xfb,
            SetIPAddressCommand         = 0xfc
        }

        static byte[] FirmwareVersionResponseHeader => new byte[]
        {
            0x00, 0x00, 0x00, (byte)PacketType.FirmwareVersionResponse
        };
        /// <summary>
        /// Accepts only a 30-byte reply that starts with the response header and whose module-type
        /// text at offset 8 begins with 'X', then takes the MAC from the last six bytes; anything
        /// else yields PhysicalAddress.None, which ReceiveCallback ignores.
        /// </summary>
        public static PhysicalAddress GetPhysicalAddressFromFirmwareVersionResponse(byte[] data)
        {            
            if (data.IndexOf(FirmwareVersionResponseHeader) != 0 || data.Length != 30)
            {
                return PhysicalAddress.None;
            }

            // starts at index 8, length: 3
            string moduleType = System.Text.Encoding.ASCII.GetString(data.SubArray(8, 3));
            if (moduleType[0] != 'X')
            {
                return PhysicalAddress.None;
            }

            // start at index 24, length: 6
            return new PhysicalAddress(data.SubArray(24, 6));
        }
    }
}
