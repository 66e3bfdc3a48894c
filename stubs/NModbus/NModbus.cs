// Stand-in for the NModbus package (not served here): a Modbus master that frames requests as RTU
// (CRC-16) or ASCII (LRC) over a TCP stream, as a serial-to-Ethernet gateway passes them on, with
// only the members this project calls: ModbusFactory.CreateRtuMaster/CreateAsciiMaster over a
// TcpClientAdapter, IModbusMaster.ReadHoldingRegisters/WriteMultipleRegisters, the transport's
// timeouts, retries and retry wait, and SlaveException for an exception response.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NModbus.IO;

namespace NModbus.IO
{
    /// <summary>
    /// The TCP client as the transport's byte stream. The stream is taken from the client on every
    /// call, so a client whose connection has failed throws InvalidOperationException.
    /// </summary>
    public class TcpClientAdapter : IDisposable
    {
        private readonly TcpClient tcpClient;

        public TcpClientAdapter(TcpClient tcpClient)
        {
            this.tcpClient = tcpClient ?? throw new ArgumentNullException(nameof(tcpClient));
        }

        public int ReadTimeout
        {
            get => tcpClient.GetStream().ReadTimeout;
            set => tcpClient.GetStream().ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => tcpClient.GetStream().WriteTimeout;
            set => tcpClient.GetStream().WriteTimeout = value;
        }

        public void Write(byte[] buffer) => tcpClient.GetStream().Write(buffer, 0, buffer.Length);

        public byte[] Read(int count)
        {
            var buffer = new byte[count];
            var done = 0;
            while (done < count)
            {
                var read = tcpClient.GetStream().Read(buffer, done, count - done);
                if (read == 0)
                {
                    throw new IOException("Read resulted in 0 bytes returned.");
                }

                done += read;
            }

            return buffer;
        }

        public void DiscardInBuffer()
        {
            var stream = tcpClient.GetStream();
            while (tcpClient.Available > 0)
            {
                stream.Read(new byte[tcpClient.Available], 0, tcpClient.Available);
            }
        }

        public void Dispose() => tcpClient.Dispose();
    }
}

namespace NModbus
{
    public interface IModbusMaster : IDisposable
    {
        IModbusTransport Transport { get; }

        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
    }

    public interface IModbusTransport
    {
        /// <summary>Milliseconds to wait for each part of a reply.</summary>
        int ReadTimeout { get; set; }

        int WriteTimeout { get; set; }

        /// <summary>Repeats after the first attempt when the reply fails (timeout, broken frame).</summary>
        int Retries { get; set; }

        /// <summary>Whether "slave device busy" replies use up the retries; otherwise they are repeated without end.</summary>
        bool SlaveBusyUsesRetryCount { get; set; }

        /// <summary>Pause before each repeat.</summary>
        int WaitToRetryMilliseconds { get; set; }
    }

    public class ModbusFactory
    {
        public IModbusMaster CreateRtuMaster(TcpClientAdapter streamResource) => new ModbusSerialMaster(new RtuTransport(streamResource));

        public IModbusMaster CreateAsciiMaster(TcpClientAdapter streamResource) => new ModbusSerialMaster(new AsciiTransport(streamResource));
    }

    /// <summary>
    /// The slave answered with a Modbus exception response.
    /// </summary>
    public class SlaveException : Exception
    {
        public SlaveException(byte slaveAddress, byte functionCode, byte slaveExceptionCode)
            : base($"Slave {slaveAddress} answered function {functionCode} with exception code {slaveExceptionCode}.")
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte SlaveAddress { get; }

        public byte FunctionCode { get; }

        public byte SlaveExceptionCode { get; }
    }

    internal sealed class ModbusSerialMaster : IModbusMaster
    {
        private const byte ReadHoldingRegistersFunction = 0x03;
        private const byte WriteMultipleRegistersFunction = 0x10;
        private const int MaxReadRegisters = 125;
        private const int MaxWriteRegisters = 123;
        private readonly SerialTransport transport;

        public ModbusSerialMaster(SerialTransport transport)
        {
            this.transport = transport;
        }

        public IModbusTransport Transport => transport;

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            if (numberOfPoints < 1 || numberOfPoints > MaxReadRegisters)
            {
                throw new ArgumentException($"Between 1 and {MaxReadRegisters} registers can be read at once.", nameof(numberOfPoints));
            }

            var pdu = new[] { ReadHoldingRegistersFunction, Hi(startAddress), Lo(startAddress), Hi(numberOfPoints), Lo(numberOfPoints) };
            var reply = transport.UnicastMessage(slaveAddress, pdu);
            if (reply.Length != 2 + 2 * numberOfPoints || reply[1] != 2 * numberOfPoints)
            {
                throw new IOException($"Reply holds {reply.Length - 2} data bytes, {2 * numberOfPoints} were asked for.");
            }

            var result = new ushort[numberOfPoints];
            for (var i = 0; i < numberOfPoints; i++)
            {
                result[i] = (ushort)(reply[2 + 2 * i] << 8 | reply[3 + 2 * i]);
            }

            return result;
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            if (data == null || data.Length < 1 || data.Length > MaxWriteRegisters)
            {
                throw new ArgumentException($"Between 1 and {MaxWriteRegisters} registers can be written at once.", nameof(data));
            }

            var count = (ushort)data.Length;
            var pdu = new[] { WriteMultipleRegistersFunction, Hi(startAddress), Lo(startAddress), Hi(count), Lo(count), (byte)(2 * count) }
                .Concat(data.SelectMany(v => new[] { Hi(v), Lo(v) })).ToArray();
            var reply = transport.UnicastMessage(slaveAddress, pdu);
            if (reply.Length != 5 || !reply.Skip(1).SequenceEqual(pdu.Skip(1).Take(4)))
            {
                throw new IOException("The write reply does not echo the registers written.");
            }
        }

        public void Dispose() => transport.Dispose();

        private static byte Hi(ushort value) => (byte)(value >> 8);

        private static byte Lo(ushort value) => (byte)value;
    }

    /// <summary>
    /// Sends one request and reads its reply, repeating on a broken or missing reply.
    /// </summary>
    internal abstract class SerialTransport : IModbusTransport, IDisposable
    {
        private const byte SlaveDeviceBusy = 6;

        protected SerialTransport(TcpClientAdapter stream)
        {
            Stream = stream;
            Retries = 3;
            WaitToRetryMilliseconds = 250;
        }

        protected TcpClientAdapter Stream { get; }

        public int ReadTimeout { get => Stream.ReadTimeout; set => Stream.ReadTimeout = value; }

        public int WriteTimeout { get => Stream.WriteTimeout; set => Stream.WriteTimeout = value; }

        public int Retries { get; set; }

        public bool SlaveBusyUsesRetryCount { get; set; }

        public int WaitToRetryMilliseconds { get; set; }

        /// <summary>
        /// Returns the reply's function code and data; an exception reply throws SlaveException.
        /// </summary>
        public byte[] UnicastMessage(byte slaveAddress, byte[] pdu)
        {
            var attempt = 0;
            while (true)
            {
                try
                {
                    Stream.DiscardInBuffer();
                    Stream.Write(Frame(slaveAddress, pdu));
                    var reply = ReadReply();
                    if (reply[0] != slaveAddress || (reply[1] & 0x7F) != pdu[0])
                    {
                        throw new IOException($"Reply from slave {reply[0]} to function {reply[1]} does not answer the request.");
                    }

                    var body = reply.Skip(1).ToArray();
                    if ((body[0] & 0x80) == 0)
                    {
                        return body;
                    }

                    if (body[1] != SlaveDeviceBusy || (SlaveBusyUsesRetryCount && attempt >= Retries))
                    {
                        throw new SlaveException(slaveAddress, pdu[0], body[1]);
                    }
                }
                catch (IOException) when (attempt < Retries)
                {
                }

                attempt++;
                Thread.Sleep(WaitToRetryMilliseconds);
            }
        }

        public void Dispose() => Stream.Dispose();

        /// <summary>The frame of slave address and PDU as sent on the line.</summary>
        protected abstract byte[] Frame(byte slaveAddress, byte[] pdu);

        /// <summary>Slave address, function code and data of one reply, its check verified.</summary>
        protected abstract byte[] ReadReply();
    }

    internal sealed class RtuTransport : SerialTransport
    {
        public RtuTransport(TcpClientAdapter stream) : base(stream)
        {
        }

        protected override byte[] Frame(byte slaveAddress, byte[] pdu)
        {
            var message = new[] { slaveAddress }.Concat(pdu).ToArray();
            var crc = Crc16(message);
            return message.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        protected override byte[] ReadReply()
        {
            var head = Stream.Read(3);
            int rest;
            if ((head[1] & 0x80) != 0)
            {
                rest = 0;
            }
            else if (head[1] == 0x03)
            {
                rest = head[2];
            }
            else
            {
                // Every reply other than 0x03 or an exception is taken as 3 more bytes, which fits
                // 0x10. NModbus sizes replies to other function codes too, and this stub misreads
                // those.
                rest = 3;
            }

            var message = head.Concat(Stream.Read(rest)).ToArray();
            var crc = Stream.Read(2);
            if (Crc16(message) != (crc[0] | crc[1] << 8))
            {
                throw new IOException("Checksums failed to match.");
            }

            return message;
        }

        /// <summary>CRC-16 of Modbus RTU (start 0xFFFF, polynomial 0xA001), sent low byte first.</summary>
        private static ushort Crc16(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (ushort)(crc >> 1 ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }

    internal sealed class AsciiTransport : SerialTransport
    {
        public AsciiTransport(TcpClientAdapter stream) : base(stream)
        {
        }

        protected override byte[] Frame(byte slaveAddress, byte[] pdu)
        {
            var message = new[] { slaveAddress }.Concat(pdu).ToArray();
            var text = ":" + string.Concat(message.Concat(new[] { Lrc(message) }).Select(b => b.ToString("X2"))) + "\r\n";
            return Encoding.ASCII.GetBytes(text);
        }

        protected override byte[] ReadReply()
        {
            var line = new StringBuilder();
            char c;
            while ((c = (char)Stream.Read(1)[0]) != ':')
            {
            }

            while ((c = (char)Stream.Read(1)[0]) != '\n')
            {
                line.Append(c);
            }

            var hex = line.ToString().TrimEnd('\r');
            if (hex.Length < 6 || hex.Length % 2 != 0)
            {
                throw new IOException($"Malformed ASCII frame ':{hex}'.");
            }

            byte[] bytes;
            try
            {
                bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            }
            catch (FormatException e)
            {
                throw new IOException($"Malformed ASCII frame ':{hex}'.", e);
            }

            var message = bytes.Take(bytes.Length - 1).ToArray();
            if (Lrc(message) != bytes[bytes.Length - 1])
            {
                throw new IOException("Checksums failed to match.");
            }

            return message;
        }

        /// <summary>Longitudinal redundancy check: the two's complement of the byte sum.</summary>
        private static byte Lrc(byte[] data) => (byte)(-data.Aggregate(0, (sum, b) => sum + b));
    }
}
