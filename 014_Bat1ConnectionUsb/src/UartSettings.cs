/*
 * Holds serial line parameters, and each one starts at its default constant: 9600 baud, 8 data
 * bits, one stop bit, no parity and no handshake.
 */
using System.IO.Ports;

namespace Bat1.Connection.Usb {
    public class UartSettings {
        /// <summary>
        /// All properties stay settable after construction, so a caller can override single values
        /// such as BaudRate.
        /// </summary>
        public UartSettings() {
            BaudRate = DefaultBaudRate;
            StopBits = DefaultStopBits;
            Parity = DefaultParity;
            Handshake = DefaultHandshake;
            Bits = DefaultBits;
        }

        public int BaudRate { get; set; }
        public StopBits StopBits { get; set; }
        public Parity Parity { get; set; }
        public Handshake Handshake { get; set; }
        public int Bits { get; set; }

        public const int DefaultBaudRate = 9600;
        public const StopBits DefaultStopBits = StopBits.One;
        public const Parity DefaultParity = Parity.None;
        public const int DefaultBits = 8;
        public const Handshake DefaultHandshake = Handshake.None;
    }
}
