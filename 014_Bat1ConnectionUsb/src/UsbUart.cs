using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO.Ports;
using FTD2XX_NET;

namespace Bat1.Connection.Usb {
    /// <summary>
    /// Serial link over an CALVOLOR converter. Most calls do nothing or return 0 or false while the
    /// device is closed.
    /// </summary>
    public class UsbUart : Uart, IDisposable {
        private readonly byte fTxLatency;

        /// <summary>
        /// Latency timer in milliseconds for the converter. It is a byte, so it can be at most 255.
        /// </summary>
        const byte DefaultLatency = 16;
        /// <summary>
        /// Write timeout in milliseconds, passed with every SetTimeouts call.
        /// </summary>
        const int DefaultTxTimeout = 10000;

        /// <summary>
        /// Passed on every SetFlowControl call, but only used with the XOnXOff handshake.
        /// </summary>
        const byte HandshakeXOnChar=0x11;
        const byte HandshakeXOffChar=0x13;

        public Calvolor.Calvolor CalvolorDevice { get; private set; }
        /// <summary>
        /// True after SetRxNowait and false after SetRxWait. It selects how Read behaves.
        /// </summary>
        public bool ImmediateRead { get; private set; }

        public UsbUart() {
            ImmediateRead = true;
            fTxLatency = DefaultLatency;
            CalvolorDevice = new Calvolor.Calvolor();
        }

        /// <summary>
        /// The finalizer only marks disposal and does not touch CalvolorDevice, which may already have
        /// been finalized.
        /// </summary>
        ~UsbUart() {
            Dispose(false);
        }

        /// <summary>
        /// Returns a filled list, never a lazy sequence. CALVOLOR errors give an empty result rather
        /// than an exception. A description must match one of the names exactly, ignoring case.
        /// </summary>
        public IEnumerable<UsbDeviceInfo> LocateAll(params string[] names) {

            uint deviceCount = 0;
            //find number of devices
            if(CalvolorDevice.GetNumberOfDevices(ref deviceCount) != CALVOLOR.FT_STATUS.FT_OK) {
                return Enumerable.Empty<UsbDeviceInfo>();
            }
            // build some safe with additional space
            var deviceList = new CALVOLOR.FT_DEVICE_INFO_NODE[deviceCount + 5];
            // get a copy of device list
            if(CalvolorDevice.GetDeviceList(deviceList) != CALVOLOR.FT_STATUS.FT_OK) {
                return Enumerable.Empty<UsbDeviceInfo>();
            }
            var result = new List<UsbDeviceInfo>();
            for(var i = 0; i < deviceList.Length; i++) {
                var device = deviceList[i];
                if(device == null)
                    continue;
                if(!names.Any(a => string.Equals(device.Description, a, StringComparison.InvariantCultureIgnoreCase)))
                    continue;
                // found correct device
                result.Add(new UsbDeviceInfo {Index = i, LocId = device.LocId, Description = device.Description});
            }
            return result;
        }
        public bool Locate(string name, ref int identifier) {
            // find name
            if(CalvolorDevice.Locate(name, ref identifier) != CALVOLOR.FT_STATUS.FT_OK) {
                Trace.WriteLine("UsbUart: Can't locate name"+ name );
                return false;
            }
            return true;
        }
        public bool Locate(string name, string serialNumber, ref int identifier) {
            // find name
            if(CalvolorDevice.Locate(name, serialNumber, ref identifier) != CALVOLOR.FT_STATUS.FT_OK) {
                Trace.WriteLine("UsbUart: Can't locate name" + name);
                return false;
            }
            return true;
        }
        public bool Locate(uint locId, ref int identifier) {
            // find name
            if(CalvolorDevice.Locate(locId, ref identifier) != CALVOLOR.FT_STATUS.FT_OK) {
                Trace.WriteLine("UsbUart: Can't locate by LocId "+ locId);
                    return false;

            }
            return true;
        }
        public bool Access(int identifier) {
            // try to open device
            return CalvolorDevice.Access(identifier) == CALVOLOR.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// An already open device is closed first, so this always opens afresh.
        /// </summary>
        public bool OpenByLocation(uint locId)
        {
            // get current state
            if(IsOpen()) {
                // can not open when opened
                Trace.WriteLine("UsbUart: Can't open is open");
                Close();
            }

            // try to open device
            if(CalvolorDevice.OpenByLocation(locId) != CALVOLOR.FT_STATUS.FT_OK){
                Trace.WriteLine("UsbUart: Can't open error");
                return false;
            }
            return Open();
        }

        public override bool Open(int identifier) {
            // get current state
            if(IsOpen()) {
                // can not open when opened
                Trace.WriteLine("UsbUart: Can't open is open");
                Close();
            }

            // try to open device
            if(CalvolorDevice.Open(identifier) != CALVOLOR.FT_STATUS.FT_OK){
                Trace.WriteLine("UsbUart: Can't open error");
                return false;
            }
            return Open();
        }

        /// <summary>
        /// Returns false when the description or serial number cannot be read or the latency cannot
        /// be set.
        /// </summary>
        private bool Open() {
            // get initial state for status
            string serial;
            if(CalvolorDevice.GetDescription(out string descr) != CALVOLOR.FT_STATUS.FT_OK){
                Trace.WriteLine("UsbUart: Can't open description");
                return false;
            }
            // get initial state for status
            if(CalvolorDevice.GetSerialNumber(out serial) != CALVOLOR.FT_STATUS.FT_OK) {
                Trace.WriteLine("UsbUart: serial number");
                return false;
            }
            // set default latencz, max 255
            if(CalvolorDevice.SetLatency(fTxLatency) != CALVOLOR.FT_STATUS.FT_OK){
                Trace.WriteLine("UsbUart: Can't set latency");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Errors are logged and never thrown.
        /// </summary>
        public override void Close() {
            Trace.WriteLine("UsbUart: closing");
            if(!IsOpen())
                return;
            Trace.WriteLine("UsbUart: closing2");
            // Close USB uart
            try {
                var result = CalvolorDevice.Close();
                if(result != CALVOLOR.FT_STATUS.FT_OK) {
                    // remove all state data
                    CalvolorDevice = new Calvolor.Calvolor();
                    Trace.WriteLine("UsbUart: can't close " + result);
                }
            }
            catch(Exception e) {
                Trace.WriteLine("UsbUart: can't close exc " + e.Message);
            }
        }

        /// <summary>
        /// Returns the number of bytes written, or 0 when closed or on error. Callers compare it
        /// against length.
        /// </summary>
        public override int Write(byte[] data, int length) {
            if(!IsOpen()) {
                // can't write when not open
                Trace.WriteLine("UsbUart: Write, not open");
                return 0;
            }

            // write
            uint written = 0;
            var result = CalvolorDevice.Write(data, length, ref written);
            if(result != CALVOLOR.FT_STATUS.FT_OK) {
                // mark outgoing line using not successfull sent
                Trace.WriteLine("UsbUart: can't write Status "+result);
                return 0;
            }
            return (int)written;
        }

        public override int Read(byte[] data, int length) {
            if(!IsOpen())
                return 0;

            // Immediate mode never waits. It returns only what the driver already holds, at most
            // length bytes. Example: length 7 with 3 bytes waiting returns 3.
            if(ImmediateRead) {
                // check if data is available
                uint bytesInBuffer = 0;
                var result = CalvolorDevice.GetRxBytesAvailable(ref bytesInBuffer);
                if(result != CALVOLOR.FT_STATUS.FT_OK) {
                    // failed to get bytes available
                    Trace.WriteLine("UsbUart: can't GetRxBytesAvailable "+ result);
                    // return nothing read
                    return 0;
                }
                // edge case, nothing to read
                if(bytesInBuffer == 0)
                    return 0;
                if(bytesInBuffer < length)
                    length = (int)bytesInBuffer;
                // prepare a read buffer to receive data
                uint bytesRead = 0;
                // read incoming data
                result = CalvolorDevice.Read(data, (uint)length, ref bytesRead);
                if(result != CALVOLOR.FT_STATUS.FT_OK)
                    return 0;
                return (int)bytesRead;
            }

            // read a char
            uint bytesRead2 = 0;
            // Wait mode reads the first byte on its own, so a timeout with nothing received
            // returns 0. Each of the two driver reads can wait up to the read timeout.
            CALVOLOR.FT_STATUS result2 = CalvolorDevice.Read(data, 1, ref bytesRead2);
            if(result2 != CALVOLOR.FT_STATUS.FT_OK)
                // at least one char is needed
                return 0;
            if(bytesRead2 != 1)
                // not enough chars ready
                return 0;
            if(length == 1)
                // nothing more to read
                return 1;

            // read additional chars
            length--;
            // The remaining length-1 bytes go through a temporary buffer, and all of it is copied,
            // so only the returned count is meaningful. Example: length 7, with the first byte and
            // then 4 more, returns 5.
            var buf = new byte[length];
            result2 = CalvolorDevice.Read(buf, (uint)length, ref bytesRead2);
            if(result2 != CALVOLOR.FT_STATUS.FT_OK)
                return 0;
            Array.Copy(buf, 0, data, 1, length);
            // return one more char read
            bytesRead2++;
            return (int)bytesRead2;
        }

        /// <summary>
        /// Purges both directions, including bytes not yet sent.
        /// </summary>
        public override void Flush() {
            if(!IsOpen())
                return;
            // flush both rx and tx
            CalvolorDevice.Purge((byte)CALVOLOR.FT_PURGE.FT_PURGE_RX | (byte)CALVOLOR.FT_PURGE.FT_PURGE_TX);
        }

        public override void SetRxNowait() {
            if(!IsOpen())
                return;
            ImmediateRead = true;
            // Read timeout 0, so Read takes only bytes already buffered. Writes keep the 10000 ms
            // timeout.
            CalvolorDevice.SetTimeouts(0, DefaultTxTimeout);
        }

        public override void SetRxWait(int timeout) {
            // A timeout of 0 is ignored and leaves the current mode unchanged. Use SetRxNowait for
            // that instead.
            if(!IsOpen() || timeout == 0)
                return;
            ImmediateRead = false;
            CalvolorDevice.SetTimeouts((uint)timeout, DefaultTxTimeout);
        }

        /// <summary>
        /// Returns false for unsupported values. The baud rate is applied first, so a false return
        /// can leave the new rate set with the old framing.
        /// </summary>
        public override bool SetParameters(int baudRate, Parity parity, int bits, StopBits stopBits, Handshake handshake) {
            if(!IsOpen())
                return false;

            // set new baud, whatever is needed
            //failes if >3M
            if(CalvolorDevice.SetBaudRate((uint)baudRate) != CALVOLOR.FT_STATUS.FT_OK) {
                return false;
            }

            // set bits
            byte wordLength;
            switch(bits) {
                case 7:
                    wordLength = 7;
                    break;
                case 8:
                    wordLength = 8;
                    break;
                default:
                    return false;
            }

            // set stop bits
            byte stopBits2;
            // CALVOLOR codes: One maps to 0 and Two to 2. OnePointFive and None are rejected.
            switch(stopBits) {
                case StopBits.One:
                    stopBits2 = 0;
                    break;
                case StopBits.Two:
                    stopBits2 = 2;
                    break;
                default:
                    return false;
            }

            // set parity
            byte parity2;
            // Maps to CALVOLOR parity codes 0 to 4 in the order None, Odd, Even, Mark, Space.
            switch(parity) {
                case Parity.None:
                    parity2 = 0;
                    break;
                case Parity.Odd:
                    parity2 = 1;
                    break;
                case Parity.Even:
                    parity2 = 2;
                    break;
                case Parity.Mark:
                    parity2 = 3;
                    break;

                case Parity.Space:
                    parity2 = 4;
                    break;
                default:
                    return false;
            }

            if(CalvolorDevice.SetDataCharacteristics(wordLength, stopBits2, parity2) != CALVOLOR.FT_STATUS.FT_OK)
                return false;

            // set flow
            ushort flowControl;
            switch(handshake) {
                case Handshake.None:
                    flowControl = (ushort)CALVOLOR.FT_FLOW_CONTROL.FT_FLOW_NONE;
                    break;
                case Handshake.RequestToSend:
                    flowControl = (ushort)CALVOLOR.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS;
                    break;
                case Handshake.XOnXOff:
                    flowControl = (ushort)CALVOLOR.FT_FLOW_CONTROL.FT_FLOW_XON_XOFF;
                    break;
                default:
                    return false;
            }

            if(CalvolorDevice.SetFlowControl(flowControl, HandshakeXOnChar, HandshakeXOffChar) != CALVOLOR.FT_STATUS.FT_OK)
                return false;

            // Also resets reading to immediate mode.
            SetRxNowait();
            return true;
        }

        public override void SetParameters(int baudRate, Parity parity) {
            SetParameters(baudRate, parity, 8, StopBits.One, Handshake.None);
        }
        public override bool IsOpen() {
            return CalvolorDevice.IsOpen;
        }
        protected override void SetDtr(bool state) {
            if(!IsOpen())
                return;
            // Inverted again, so the converter gets the value originally assigned to Dtr. The same
            // holds for Rts below.
            CalvolorDevice.SetDTR(!state);
        }
        protected override void SetRts(bool state) {
            if(!IsOpen())
                return;
            CalvolorDevice.SetRTS(!state);
        }
        protected override void SetTxd(bool state) {
            if(!IsOpen())
                return;
            // Txd drives the break condition. With the double inversion, assigning true turns
            // break on.
            CalvolorDevice.SetBreak(!state);
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// Closes the device only when called from Dispose. Repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(disposedValue)
                return;
            if(disposing) {
                if(CalvolorDevice != null && CalvolorDevice.IsOpen) {
                    CalvolorDevice.Close();
                }
            }
            disposedValue = true;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
