/*
 * Declares the serial link contract. Subclasses supply opening, closing, reading, writing,
 * flushing, read-wait modes and line parameters. The base class keeps the DTR, RTS and TXD line
 * states and hands each change to a protected setter.
 */
using System.IO.Ports;

namespace Bat1.Connection.Usb
{
    /// <summary>
    /// Abstract serial link that UsbUart implements over an CALVOLOR converter.
    /// </summary>
    public abstract class Uart
    {
        private bool dtr;
        private bool rts;
        private bool txd;

        /// <summary>
        /// Each setter stores and forwards the inverse of the assigned value, so the getter reports
        /// the inverted state. For example, Dtr = false stores true and calls SetDtr(true).
        /// </summary>
        public bool Dtr {
            get => dtr;
            set { dtr = !value; SetDtr(!value); }
        }
        public bool Rts {
            get => rts;
            set { rts = !value; SetRts(!value); }
        }
        public bool Txd {
            get => txd;
            set { txd = !value; SetTxd(!value); }
        }

        public abstract bool Open(int identifier);
        public abstract void Close();
        public abstract int Write(byte[] data, int length);
        public abstract int Read(byte[] data, int length);
        public abstract void Flush();
        public abstract void SetRxNowait();
        public abstract void SetRxWait(int timeout);
        public abstract bool SetParameters(int baudRate, Parity parity, int bits, StopBits stopBits, Handshake handshake);
        public abstract void SetParameters(int baudRate, Parity parity);
        public abstract bool IsOpen();
        protected abstract void SetDtr(bool state);
        protected abstract void SetRts(bool state);
        protected abstract void SetTxd(bool state);
    }
}
