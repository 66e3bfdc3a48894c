using System;
using System.Collections.Generic;
using System.Linq;

namespace Bat1.Connection.Usb {
    /// <summary>
    /// Universal Serial Bus (USB) transport layer to BAT1
    /// </summary>
    public sealed class UsbPacketAdapter : IPacketAdapter, IDisposable {
        #region Constants


        /// <summary>
        /// Caps discarding at 1024 bytes, so a steady stream of garbage cannot keep the flush loop
        /// running forever.
        /// </summary>
        private const int FlushDataSize = 1024;
        /// <summary>
        /// The shared buffer holds one packet with this much payload, so SendData needs data.Length
        /// to be no larger than 1024.
        /// </summary>
        private const int PacketMaxData = 1024;

        private const string UsbDeviceName = "SYVILIN BAT1 Poultry Scale";
        private const string UsbFlexScaleName = "FlexScale";

        /// <summary>
        /// Older scales use 38400 baud and read at most 128 bytes per transfer. Newer ones use
        /// 1152000 baud.
        /// </summary>
        private const int Scale7BaudRate = 38400;
        private const int Scale8BaudRate = 1152000;
        private const int Scale7UsbDatasize = 128;

        /// <summary>
        /// Timeouts in milliseconds: 2000 for the first byte of a reply, 50 between discarded
        /// bytes, and 1000 for the rest of a packet once its start byte has arrived.
        /// </summary>
        private const int RxTimeout = 2000;
        private const int RxIntercharacterTimeout = 50;
        private const int RxPacketTimeout = 1000;

        public int MaxReadDataSize { get; private set; } = PacketMaxData;

        #endregion

        public enum PacketType
        {
            /// <summary>
            /// Reported as the command of every data packet. Short commands are a single byte (0 to
            /// 255), so 32768 never collides with one.
            /// </summary>
            DataMessage = 32768
        }

        #region Fields

        private UsbUart connectionPort;
        private UsbDeviceInfo usbDevice;
        /// <summary>
        /// True when a device was passed in. Connect then reopens only that device and never
        /// searches.
        /// </summary>
        private readonly bool lockDevice;
        private UartSettings Parameters { get; set; } = new UartSettings();
        /// <summary>
        /// Both sending and receiving use this buffer, so those calls must not overlap on one
        /// instance.
        /// </summary>
        private readonly byte[] buffer = new byte[DataPacketUtils.PacketSize(PacketMaxData)];

        /// <summary>
        /// The first Receive clears this whatever its result, so the speed fallback can happen at
        /// most once.
        /// </summary>
        private bool canTryDowngradeCommunicationSpeed = true;

        #endregion

        public UsbPacketAdapter()
        {
            Parameters.BaudRate = Scale8BaudRate;
            Parameters.Bits = 8;
            Parameters.StopBits = System.IO.Ports.StopBits.One;
            Parameters.Parity = System.IO.Ports.Parity.None;
            Parameters.Handshake = System.IO.Ports.Handshake.None;
        }
        public UsbPacketAdapter(UsbDeviceInfo usbDevice): this() {
            this.usbDevice = usbDevice;
            lockDevice = usbDevice != null;
        }
        /// <summary>
        /// Disconnecting forces the next Connect to reopen the port at 38400 baud.
        /// </summary>
        public void DowngradeCommunicationSpeed() {
            Parameters.BaudRate = Scale7BaudRate;
            MaxReadDataSize = Scale7UsbDatasize;
            Disconnect();
        }

        #region Adapter Properties

        public int MaxWriteDataSize => 124;

        public string Device => usbDevice?.Description ?? "?";

        #endregion

        #region IPacketAdapter Members

        /// <summary>
        /// Send a short packet message to scale
        /// </summary>
        /// <returns>True if correct sent</returns>
        public bool Send(int command, uint data)
        {
            if(!Connect())
                // return op fail if we can not connect
                return false;
            // Drops stale received bytes so that a reply read after this command belongs to it.
            connectionPort.Flush();

            // create a new packet
            var packet = new ShortPacket {
                Start = DataPacketUtils.ShortStart,
                Cmd = (byte)command,
                Data = data,
                End = DataPacketUtils.ShortEnd
            };
            // calculate crc
            packet.Crc = CalcCrc(ref packet);
            // convert packet to binary so we can write it on the line
            var writer = new SpanDex.SpanWriter(8);
            // Eight bytes on the line, matching the one start byte plus seven bytes that
            // ReceiveShortPacket reads.
            ShortPacket.Write(packet, ref writer);
            var data2 = writer.ToArray();
            // send packet to scale
            if(connectionPort.Write(data2, data2.Length) != data2.Length)
            {
                // on error we have to reset our connection
                Disconnect();
                // After a short write the link state is unknown. Dropping the port makes the next
                // call reconnect.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Send a data packet with the given message
        /// </summary>
        /// <param name="data">data to send</param>
        /// <returns>true if correct sent</returns>
        public bool SendData(ReadOnlySpan<byte> data)
        {
            if(!Connect())
                // return op fail if we can not connect
                return false;
            // The size is sent twice, and the receiver rejects the packet unless both copies
            // agree. The length is truncated to 16 bits.
            var packetStart = new DataPacketStart {
                Start = DataPacketUtils.DataStart,
                Size1 = (ushort)data.Length,
                Size2 = (ushort)data.Length,
                Header = DataPacketUtils.DataStart
            };

            var packetEnd = new DataPacketEnd {
                Crc = CalcCrc(data),
                End = DataPacketUtils.DataEnd
            };

            // The start block is 6 bytes and the end block 2 bytes. The payload sits between them
            // in the shared buffer.
            var writer = new SpanDex.SpanWriter(6);
            DataPacketStart.Write(packetStart, ref writer);
            var payload = writer.ToArray();

            Array.Copy(payload, buffer, payload.Length);
            Array.Copy(data.ToArray(), 0, buffer, payload.Length, data.Length);

            writer = new SpanDex.SpanWriter(2);
            DataPacketEnd.Write(packetEnd, ref writer);
            var payload2 = writer.ToArray();
            Array.Copy(payload2, 0, buffer, payload.Length + data.Length, payload2.Length);

            // Flushed after the packet is assembled and just before writing, so no stale reply is
            // left to be mistaken for the answer.
            connectionPort.Flush();
            var packetSize = DataPacketUtils.PacketSize(data.Length);
            if(connectionPort.Write(buffer, packetSize) != packetSize)
            {
                // on error we have to reset our connection
                Disconnect();
                return false;
            }
            return true;
        }

        public CommunicationState Receive(out int? command, out uint? shortData, out byte[] data) {
            var communicationState = ReceiveData(out command, out shortData, out data);
            // Only the very first Receive can trigger the fallback. Timeout is still returned, so
            // the caller has to resend at the lower speed.
            if(canTryDowngradeCommunicationSpeed && communicationState == CommunicationState.Timeout) {
                DowngradeCommunicationSpeed();
            }
            canTryDowngradeCommunicationSpeed = false;
            return communicationState;
        }

        private CommunicationState ReceiveData(out int? command, out uint? shortData , out byte[] data)
        {
            command = null;
            shortData = null;
            data = null;
            // only test first character
            CommunicationState result;

            if(!Connect())
                // if we can not connect
                return CommunicationState.NotConnected;
            // check packet type
            result = CheckPacketType(out var packetType);
            if(result != CommunicationState.Success)
                return result;
            // packet type determines which packet we are waiting for
            // receive data packet
            if(packetType == DataPacketUtils.ShortStart)
                return ReceiveShortPacket(out command, out shortData);
            // receive a long packet
            return ReceiveLongPacket(out command, out data);
        }
        /// <summary>
        /// Waits up to 2000 ms for a single start byte, then switches to the 1000 ms packet timeout
        /// for the remainder. Any byte other than the two start values leads to a flush and
        /// InvalidPacket.
        /// </summary>
        private CommunicationState CheckPacketType(out byte packetType) {
            packetType = 0;

            // ready to read the amount of bytes we need for a full packet
            connectionPort.SetRxWait(RxTimeout);

            var packetSize = 1;
            // check first byte
            if(connectionPort.Read(buffer, packetSize) != packetSize)
                // timeout!, nothing more in/coming
                return CommunicationState.Timeout;

            // look at incoming packet
            packetType = buffer[0];
            // first byte must be a valid start packet
            if(packetType != DataPacketUtils.DataStart && packetType != DataPacketUtils.ShortStart) {
                // invalid packetType, we have chars dangling (garbage data)
                // flush rxChars until timeout
                FlushRxChars();
                // message not valid
                return CommunicationState.InvalidPacket;
            }

            // we need the full message in timeout ms
            connectionPort.SetRxWait(RxPacketTimeout);

            return CommunicationState.Success;
        }
        private CommunicationState ReceiveShortPacket(out int? command, out uint? shortData) {
            command = null;
            shortData = null;

            //if in waiting packet mode, always wait for startPacket first
            var packetSize = 7;
            var payload = new byte[packetSize];

            //read packet and check for proper count
            var bytesRead = connectionPort.Read(payload, packetSize);
            // A short read here gives InvalidPacket, not Timeout, so it never triggers the speed
            // fallback.
            if(bytesRead != packetSize)
                // timeout while waiting for rest of the packet
                return CommunicationState.InvalidPacket;
            // The start byte already sits in buffer[0]. Copying the seven bytes behind it lets
            // Parse see the whole 8-byte packet.
            Array.Copy(payload, 0, buffer, 1, bytesRead);
            // create short packet struct from incoming data
            ShortPacket packet = ShortPacket.Parse(buffer);

            // check packet end
            if(packet.End != DataPacketUtils.ShortEnd)
                // timout while waiting for end of packet
                return CommunicationState.InvalidPacket;
            // check crc
            if(packet.Crc != CalcCrc(ref packet)) {
                // crc error, probably noise on line
                return CommunicationState.InvalidPacket;
            }
            // success command availablePacketTypes
            // what we need is the command and data
            command = packet.Cmd;
            shortData = packet.Data;
            return CommunicationState.Success;
        }
        private CommunicationState ReceiveLongPacket(out int? command, out byte[] data) {
            command = null;
            data = null;
            int bytesRead;

            //if in waiting vor start pacjet, always wait for startPacket first
            var packetSize = 5;
            var payload = new byte[packetSize];
            //read packet and check for proper count
            bytesRead = connectionPort.Read(payload, packetSize);
            if(bytesRead != packetSize)
                // timeout while waiting for rest of the packet
                return CommunicationState.InvalidPacket;
            // buffer[0] holds the start byte, and the five bytes read here complete the 6-byte
            // start block.
            Array.Copy(payload, 0, buffer, 1, bytesRead);

            // build temporary packet to evaluate packet information
            DataPacketStart packetStart = DataPacketStart.Parse(buffer);
            // NOTE: At this point we accept the packet as a valid
            // start packet and expect a data and end packet.

            // check packet header, they have to be equal
            if(packetStart.Header != DataPacketUtils.DataStart || packetStart.Size1 != packetStart.Size2) {
                // this should not happen!
                return CommunicationState.InvalidPacket;
            }
            // receive data (size)
            packetSize = packetStart.Size1;
            // allocate memory for data
            data = new byte[packetSize];
            // receive packet
            bytesRead = connectionPort.Read(data, packetSize);
            // Any failure from here on returns data as null, never a partial payload.
            if(bytesRead != packetSize) {
                // timeout while waiting for data
                data = null;//invalidate data pointer
                return CommunicationState.InvalidPacket;
            }
            // receive end packet
            packetSize = 2;
            // The end block overwrites the front of the buffer, which is fine because the start
            // block was already parsed.
            bytesRead = connectionPort.Read(buffer, packetSize);
            if(bytesRead != packetSize) {
                data = null;//invalidate data pointer
                return CommunicationState.InvalidPacket;
            }
            DataPacketEnd packetEnd = DataPacketEnd.Parse(buffer);
            if(packetEnd.End != DataPacketUtils.DataEnd) {
                data = null;//invalidate data pointer
                return CommunicationState.InvalidPacket;
            }

            // check checksum
            byte crc = CalcCrc(data);
            if(packetEnd.Crc != crc) {
                data = null;//invalidate data pointer
                return CommunicationState.InvalidPacket;
            }
            command = (int)PacketType.DataMessage;
            return CommunicationState.Success;
        }

        #endregion

        public bool GetIsOpen()
        {
            return connectionPort?.IsOpen() == true;
        }

        /// <summary>
        /// Reads one byte at a time with a 50 ms wait and stops at the first empty read or after
        /// 1024 bytes. In the worst case, with bytes arriving just under 50 ms apart, this takes
        /// about 51 seconds. The 50 ms wait stays set until CheckPacketType sets its own.
        /// </summary>
        private void FlushRxChars() {
            var readSize = 1;
            var readBuffer = new byte[readSize];

            // flush is time based, wait 50ms for incoming chars
            // if no new char in the next 50ms flushing ends
            connectionPort.SetRxWait(RxIntercharacterTimeout);
            for(var i = 0; i < FlushDataSize; i++) {

                // nothing left to do!
                if(connectionPort.Read(readBuffer, readSize) == 0)
                    return;
                // discard character
            }
        }

        #region Connection Handling

        /// <summary>
        /// An open port is reused as it is. Otherwise a new UsbUart is opened with the current
        /// Parameters.
        /// </summary>
        public bool Connect() {
            if(connectionPort != null && connectionPort.IsOpen())
                return true;

            var uart = new UsbUart();

            // verify device row still exists
            if(!lockDevice || usbDevice == null) {
                // search devices
                var names = new[] { UsbDeviceName, UsbFlexScaleName };
                // Picks the first matching scale. With several connected, the CALVOLOR list order
                // decides which one.
                usbDevice = uart.LocateAll(names).FirstOrDefault();
            }

            // check if there is anything to open
            if(usbDevice == null || !uart.OpenByLocation(usbDevice.LocId)) {
                // Releases the CALVOLOR handle when no device is found or opening fails.
                uart.Dispose();
                return false;
            }
            
            // set connection parameter
            uart.SetParameters(Parameters.BaudRate, Parameters.Parity, Parameters.Bits,
                Parameters.StopBits, Parameters.Handshake);
            // connected and define initial state
            uart.Dtr = false;
            // Purging comes last, so anything received while the port was being configured is
            // discarded.
            uart.Rts = false;
            // use nowait
            uart.SetRxNowait();
            // clean all buffers
            uart.Flush();
            
            // uart is ready to use
            connectionPort = uart;
            return true;
        }
        /// <summary>
        /// Can be called when not connected. The next Connect opens a fresh port.
        /// </summary>
        public void Disconnect() {
            connectionPort?.Dispose();
            connectionPort = null;
        }
        public void Dispose() {
            Disconnect();
        }

        #endregion

        #region some utility functions

        /// <summary>
        /// The checksum starts from the command and adds the four data bytes in machine byte order.
        /// Example: Cmd 0x10 and Data 1 give 0x10 + 0x01 = 0x11, which complements to 0xEE.
        /// </summary>
        public static byte CalcCrc(ref ShortPacket packet)
        {
            if (packet == null)
                throw new ArgumentNullException(nameof(packet));
            return CalcCrc(BitConverter.GetBytes(packet.Data), packet.Cmd);
        }
        /// <summary>
        /// The byte sum wraps modulo 256 and is then complemented. Empty data gives ~initialValue,
        /// which is 0xFF for 0. Example: 1, 2, 3 sum to 6, giving 0xF9.
        /// </summary>
        public static byte CalcCrc(ReadOnlySpan<byte> data, byte initialValue = default(byte)) {
            // sum all bytes in the payload, overflow is ok
            var res = initialValue;
            foreach(var b in data)
                res += b;
            return (byte)~res;
        }

        #endregion

        /// <summary>
        /// LocateAll returns a filled list, so disposing the uart here does not affect enumerating
        /// the result.
        /// </summary>
        public static IEnumerable<UsbDeviceInfo> GetConnected() {
            using(var uart = new UsbUart()) {
                // get list of connected devices
                var names = new[] {UsbDeviceName, UsbFlexScaleName};
                return uart.LocateAll(names);
            }
        }
    }
}
