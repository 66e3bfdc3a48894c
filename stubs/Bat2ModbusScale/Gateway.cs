// Stand-in for a serial-to-Ethernet gateway (a Lantronix-style device) with simulated BAT2 scales on
// its serial line: a TCP server passing Modbus RTU (CRC-16) or ASCII (LRC) frames to the scale with
// the frame's slave address and its reply back (no reply for an unknown address or a broken frame,
// as on a serial line), and a UDP responder answering the gateway discovery query (00 00 00 F6) with
// the 30-byte firmware version reply that names an "X" module and its MAC address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Bat2ModbusScale
{
    public enum Framing
    {
        Rtu,
        Ascii
    }

    public sealed class Gateway : IDisposable
    {
        private readonly TcpListener listener;
        private readonly UdpClient discovery;
        private readonly Dictionary<byte, Scale> scales;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        /// <summary>Port 0 takes a free port (see Port and DiscoveryPort).</summary>
        public Gateway(IPAddress address, int port, int discoveryPort, Framing framing, params Scale[] scales)
        {
            Framing = framing;
            this.scales = scales.ToDictionary(s => s.Address);
            listener = new TcpListener(address, port);
            listener.Start();
            discovery = new UdpClient(new IPEndPoint(address, discoveryPort));
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(AnswerDiscovery) { IsBackground = true }.Start();
        }

        public Framing Framing { get; set; }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public int DiscoveryPort => ((IPEndPoint)discovery.Client.LocalEndPoint).Port;

        public Scale this[byte address] => scales[address];

        /// <summary>Takes the scale off the line: its address answers no more.</summary>
        public void Unplug(byte address)
        {
            lock (scales)
            {
                scales.Remove(address);
            }
        }

        /// <summary>Resets every open connection, as a gateway losing its network does.</summary>
        public void DropConnections()
        {
            lock (clients)
            {
                foreach (var client in clients)
                {
                    try
                    {
                        client.LingerState = new LingerOption(true, 0);
                    }
                    catch (ObjectDisposedException)
                    {
                    }

                    client.Close();
                }

                clients.Clear();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            discovery.Close();
            DropConnections();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(client);
                    }

                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (true)
                {
                    var request = Framing == Framing.Rtu ? ReadRtu(stream) : ReadAscii(stream);
                    Scale scale = null;
                    lock (scales)
                    {
                        if (request != null)
                            scales.TryGetValue(request[0], out scale);
                    }

                    if (scale == null)
                    {
                        continue;
                    }

                    var reply = new[] { request[0] }.Concat(scale.Handle(request.Skip(1).ToArray())).ToArray();
                    var frame = Framing == Framing.Rtu ? reply.Concat(Crc16(reply)).ToArray() : AsciiFrame(reply);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }

                client.Close();
            }
        }

        /// <summary>An RTU request (address, function, data), its length taken from the function; null when the CRC fails.</summary>
        private static byte[] ReadRtu(NetworkStream stream)
        {
            var head = ReadExactly(stream, 2);
            byte[] rest;
            if (head[1] == 0x03)
            {
                rest = ReadExactly(stream, 4);
            }
            else if (head[1] == 0x10)
            {
                rest = ReadExactly(stream, 5);
                rest = rest.Concat(ReadExactly(stream, rest[4])).ToArray();
            }
            else
            {
                // Unknown function: its length is unknown, so take what has arrived.
                Thread.Sleep(20);
                if (stream.DataAvailable)
                {
                    stream.Read(new byte[256], 0, 256);
                }

                return null;
            }

            var message = head.Concat(rest).ToArray();
            return Crc16(message).SequenceEqual(ReadExactly(stream, 2)) ? message : null;
        }

        /// <summary>An ASCII request from ':' to CR LF; null when malformed or the LRC fails.</summary>
        private static byte[] ReadAscii(NetworkStream stream)
        {
            while (ReadExactly(stream, 1)[0] != ':')
            {
            }

            var text = new StringBuilder();
            char c;
            while ((c = (char)ReadExactly(stream, 1)[0]) != '\n')
            {
                text.Append(c);
            }

            var hex = text.ToString().TrimEnd('\r');
            if (hex.Length < 6 || hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit))
            {
                return null;
            }

            var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            return bytes.Aggregate(0, (sum, b) => sum + b) % 256 == 0 ? bytes.Take(bytes.Length - 1).ToArray() : null;
        }

        private static byte[] AsciiFrame(byte[] message)
        {
            var lrc = (byte)-message.Aggregate(0, (sum, b) => sum + b);
            return Encoding.ASCII.GetBytes(":" + string.Concat(message.Concat(new[] { lrc }).Select(b => b.ToString("X2"))) + "\r\n");
        }

        private static byte[] Crc16(byte[] data)
        {
            var crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? crc >> 1 ^ 0xA001 : crc >> 1;
                }
            }

            return new[] { (byte)crc, (byte)(crc >> 8) };
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            for (var done = 0; done < count;)
            {
                var read = stream.Read(buffer, done, count - done);
                if (read == 0)
                {
                    throw new IOException("Connection closed.");
                }

                done += read;
            }

            return buffer;
        }

        private void AnswerDiscovery()
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var query = discovery.Receive(ref from);
                    if (!query.SequenceEqual(new byte[] { 0x00, 0x00, 0x00, 0xF6 }))
                    {
                        continue;
                    }

                    // Firmware version reply: header 00 00 00 F7, module type at 8, MAC address at 24.
                    var reply = new byte[30];
                    reply[3] = 0xF7;
                    Encoding.ASCII.GetBytes("X5S").CopyTo(reply, 8);
                    new byte[] { 0x02, 0x00, 0x00, 0x00, (byte)(Port >> 8), (byte)Port }.CopyTo(reply, 24);
                    discovery.Send(reply, reply.Length, from);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }
    }
}
