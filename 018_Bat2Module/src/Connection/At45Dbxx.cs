using System;
using System.Threading;

namespace Bat2.Module.Connection
{
    /// <summary>
    /// Low-level access to an AT45DB flash over UsbSpi. Every command frames itself with ClrCS and
    /// SetCS; the device opens lazily on first use.
    /// </summary>
    public class At45Dbxx
    {
        /// <summary>
        /// Größe einer Flash-Seite
        /// </summary>
        public const int FlashPageSize = 528;

        /// <summary>
        ///	Anzahl der Seiten im Flash
        /// </summary>
        public const int FlashPages = 4096;

        #region Member

        private readonly UsbSpi usbSpi;

        #endregion

        #region Konstanten

        /// <summary>
        ///	USB-Gerätename
        /// </summary>
        private const string UsbDeviceName = "SYVILIN USB Reader A";

        /// <summary>
        ///	USB-Gerätename
        /// </summary>
        private const string UsbDutchmanName = "ComScale USB Reader A";


        /// <summary>
        ///	SPI-Taktrate in Hz
        /// </summary>
        /// <remarks>Da auch noch der Optokoppler überwunden wäden muss,
        ///	wird der Takt gegenüber der AT45DB-Spec verlangsamt</remarks>
        private const int SpiClockRate = 1000000;

        /// <summary>
        ///	Bit-Maske um das Status-Ready-Bit im Status-Byte zu detektieren
        /// </summary>
        private const byte FlashStatusRdy = 0x80;

        /// <summary>
        ///	Anzahl der Stati-Leseversuche um auf das Ready-Bit im Status-Byte zu warten
        /// </summary>
        /// <remarks>
        /// Dies ist ein absoluter Reserve-Wert, da max. der Schreibzyklus in eine Page
        /// im AT45DB-Flash angewartet werden muss. Er beträgt ca. 20ms, so daß ein
        /// Timeout von 50 4um weitem ausreichend ist</remarks>
        private const byte FlashTimeout = 50;

        /// <summary>
        ///	SPI-Command zum Zugriff auf den Flash-Inhalt
        /// </summary>
        private const byte FlashArrayRead = 0xE8;

        /// <summary>
        ///	SPI-Command zum Zugriff auf den Flashstatus
        /// </summary>
        private const byte flashStatusRead = 0xD7;

        /// <summary>
        ///	SPI-Command zum Flush des Datenbuffers 1
        /// </summary>
        private const byte FlashBuffer1Write = 0x84;

        /// <summary>
        ///	SPI-Command zum Flush des Datenbuffers 1
        /// </summary>
        private const byte FlashBuffer1Save = 0x83;

        /// <summary>
        ///	SPI-Command zum Lesen einer Flash-Page
        /// </summary>
        private const byte FlashPageToBuffer1 = 0x53;

        /// <summary>
        ///	Bit-Maske der Flash-Signatur im Status-Byte
        /// </summary>
        private const byte FlashSignature = 0x2C;

        /// <summary>
        ///	Bit-Maske der Flash-Signatur im Status-Byte
        /// </summary>
        private const byte FlashSignatureMask = 0x3C;

        #endregion

        #region Adress generierung

        /// <summary>
        /// Erzeugt im 10bit Page-Buffer Addresse
        /// Die Buffer-Low-Adress für Page-Bit 10 (Bit1)
        /// der Address-Bits im SPI-Kommando
        /// </summary>
        /// <param name="b">Offset im Ziel-Buffer</param>
        /// <returns>Das Adreß-Word für die Page Command-Addresses.</returns>
        private static ushort BufferLowAddress(ushort b) => (ushort)(b & 0xFF);

        /// <summary>
        /// Erzeugt im 10bit Page-Buffer Addresse
        /// Die Buffer-High-Adress für Page-Bit 10 (Bit1)
        /// der Address-Bits im SPI-Kommando
        /// </summary>
        /// <param name="b">Offset im Ziel-Buffer</param>
        /// <returns>Das Adreß-Word für die Page Command-Addresses.</returns>
        private static ushort BufferHighAddress(ushort b)
        {
	        // Bits 8 and 9 of the offset are kept, so a buffer offset covers 0 to 1023.
	        return (ushort) ((b >> 8) & 0x3);
        }

        /// <summary>
        /// Erzeugt im 12bit Page-Adresse
        /// Die ADress-Low-Anteil
        /// der Address-Bits im SPI-Kommando
        /// </summary>
        /// <param name="p">Pagenummer im Flash</param>
        /// <returns>Das Adreß-Word für die Page Command-Addresses.</returns>
        private static ushort PageLowAddress(ushort p) => (ushort)(p << 2);

        /// <summary>
        /// Erzeugt im 12bit Page-Adresse
        /// Die ADress-high-Anteil
        /// der Address-Bits im SPI-Kommando
        /// </summary>
        /// <param name="p">Pagenummer im Flash</param>
        /// <returns>Das Adreß-Word für die Page Command-Addresses.</returns>
        private static ushort PageHighAddress(ushort p) => (ushort)(p >> 6);

        #endregion

        /// <summary>
        ///	Erzeugt die AtFlash instanz
        /// </summary>
        
        public At45Dbxx()
        {
	        usbSpi = new UsbSpi();
        }

        /// <summary>
        /// Schließt den USB-Treiber
        /// </summary>
        public void Close()
        {
	        usbSpi.Close();
        }

        /// <summary>
        /// Prüft ob der Baustein angesteckt ist.
        /// </summary>
        /// <returns>TRUE wenn Flash erkannt.</returns>
        public bool Connected()
        {
	        // A failed transfer, an idle bus reading 0xFF, or a wrong signature all count as not
	        // connected.
	        if (!Status(out var status))
		        return false;

	        if (status == 0xFF)
		        return false;

	        if ((status & FlashSignatureMask) != FlashSignature)
		        return false;

	        return true;
        }

        /// <summary>
        /// Nach jeden Operation, soll mit dieser Routine bestätigt, dass der
        /// AT45DB-BAusteiin der Lage ist, den nächsten Befehl anzunehmen.
        /// In der Regel  ist nach dem Lese-, Schreib und Block-Befehlen weiter oben im
        /// Code exakt in dieser Form gearbeitet worden und hat sich bewährt.
        /// </summary>
        /// <returns>TRUE wenn der AT45DB bereit ist</returns>
        public bool WaitForReady()
        {
	        // Polls the status up to 50 times, sleeping about 1 ms each, so a page write of about
	        // 20 ms fits well inside.
	        for (var x = 0; x < FlashTimeout; x++)
	        {
		        if (!Status(out var status))
			        return false;

		        if ((status & FlashStatusRdy) == FlashStatusRdy)
		            return true;
		        Thread.Sleep(1);
	        }

	        return false;
        }

        /// <summary>
        /// Schreibt im Data BUffer1 an die Offsetposition die Daten
        /// </summary>
        /// <param name="offset">Offset im Data BUffer1</param>
        /// <param name="data">Pointer auf die Daten</param>
        /// <param name="length">Anzahl der zu schreibenden Bytes</param>
        /// <returns>True wen inkl. CS schreiben geklappt hat</returns>
        public bool WriteBuffer(ushort offset, byte[] data, int length)
        {
	        if (data == null)
		        throw new ArgumentNullException(nameof(data));

	        // Longer payloads would not fit one page buffer.
	        if (length > FlashPageSize)
		        return false;
	        if (!CheckConnect())
		        return false;

	        if (!usbSpi.ClrCS())
		        return false;

	        // Four header bytes plus up to 528 data bytes.
	        var spiCommand = new byte[16 + 528];

	        // Baue den SPI-Befehl auf
	        var index = 0;
	        spiCommand[index++] = FlashBuffer1Write;
	        // Buffer write needs a don't-care byte before the two buffer address bytes.
	        spiCommand[index++] = 0;
	        spiCommand[index++] = (byte) BufferHighAddress(offset);
	        spiCommand[index++] = (byte) BufferLowAddress(offset);

	        for (var x = 0; x < length; x++)
	        {
		        spiCommand[index++] = data[x];
	        }

	        // Only the header and payload actually filled are sent.
	        if (!usbSpi.Write(spiCommand, index))
	            return false;

	        if (!usbSpi.SetCS())
		        return false;

	        return true;
        }

        /// <summary>
        /// Speichert den internen BUffer1 an einem Page im Flash
        /// </summary>
        /// <param name="page">Zu speichernde Page</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool SaveBuffer(ushort page)
        {
	        if (!CheckConnect())
		        return false;
	        if (!usbSpi.ClrCS())
		        return false;
	        // Command, two address bytes and one don't-care byte; the rest of the array is unused.
	        var spiCommand = new byte[16];

	        var ndx = 0;

	        // Baue den SPI-Befehl auf
	        spiCommand[ndx++] = FlashBuffer1Save;
	        // Page goes into the address bytes; the buffer offset is zero for a whole-page
	        // program.
	        spiCommand[ndx++] = (byte) PageHighAddress(page);
	        spiCommand[ndx++] = (byte) PageLowAddress(page);
	        spiCommand[ndx++] = 0x00;
	        // Programming continues inside the chip after SetCS; callers must WaitForReady before
	        // the next command.
	        if (!usbSpi.Write(spiCommand, ndx))
		        return false;
	        if (!usbSpi.SetCS())
		        return false;
	        return true;
        }

        /// <summary>
        /// Lädt ine angegebene Page im Flash in den BUffer1
        /// </summary>
        /// <param name="page">Flashpagenummer</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool LoadBuffer(ushort page)
        {
	        if (!CheckConnect())
		        return false;
	        if (!usbSpi.ClrCS())
		        return false;
	        var spiCommand = new byte[16];

	        var ndx = 0;

	        // Baue den SPI-Befehl auf
	        spiCommand[ndx++] = FlashPageToBuffer1;
	        spiCommand[ndx++] = (byte) PageHighAddress(page);
	        spiCommand[ndx++] = (byte) PageLowAddress(page);
	        spiCommand[ndx++] = 0x00;

	        if (!usbSpi.Write(spiCommand, ndx))
		        return false;
	        if (!usbSpi.SetCS())
		        return false;
	        return true;
        }

        /// <summary>
        /// Lies aus der zuvor mit LoadBuffer ausgewählten Speicher-Page.
        /// das erste Byte wird bei denselben Wert gelesen, wie im
        /// Schreibzugriff vorgegeben.
        /// </summary>
        /// <param name="page">Page im Flash</param>
        /// <param name="offset">Dataoffset</param>
        /// <param name="data">Pointer auf die <paramref name="data"/></param>
        /// <param name="length">Zu lesende Länge</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool ReadArray(ushort page, ushort offset, byte[] data, int length)
        {
	        if (!CheckConnect())
		        return false;
	        if (!usbSpi.ClrCS())
		        return false;
	        var spiCommand = new byte[16];

	        var index = 0;

	        // Baue den SPI-Befehl auf
	        spiCommand[index++] = FlashArrayRead;
	        spiCommand[index++] = (byte) PageHighAddress(page);
	        // Page and buffer offset share this byte: page low bits above the buffer bit.
	        spiCommand[index++] = (byte) (PageLowAddress(page) | BufferHighAddress(offset));
	        spiCommand[index++] = (byte) BufferLowAddress(offset);
	        // Continuous array read needs four don't-care bytes before data is clocked out.
	        spiCommand[index++] = 0x00;
	        spiCommand[index++] = 0x00;
	        spiCommand[index++] = 0x00;
	        spiCommand[index++] = 0x00;

	        if (!usbSpi.Write(spiCommand, index))
		        return false;
	        // Chip select stays low between command and read so the data follows the command in
	        // one transfer.
	        if (!usbSpi.Read(data, length))
		        return false;
	        if (!usbSpi.SetCS())
		        return false;
	        return true;
        }

        #region Interne Methoden

        /// <summary>
        /// Opens the adapter once; the first matching device name is tried, then the second. Setup
        /// order is purge, mode, clock, then chip select released high.
        /// </summary>
        private bool CheckConnect()
        {
	        if (usbSpi.IsOpen)
		        return true;

	        // Baue die SPI-Schnittstelle auf
	        if (!usbSpi.Locate(UsbDeviceName, out var identifier))
		        if (!usbSpi.Locate(UsbDutchmanName, out identifier))
		            return false;

	        if (!usbSpi.Open(identifier))
				return false;

	        usbSpi.Flush();
	        usbSpi.SetMode(ClockPolarity.Low, ReadStrobe.Fall, WriteStrobe.Fall);

	        if (!usbSpi.SetClockRate(SpiClockRate))
		        return false;
	        if (!usbSpi.SetCS())
				return false;
	        return true;
        }

        /// <summary>
        /// Status read is one command byte followed by one response byte inside a single select.
        /// </summary>
        private bool Status(out byte value)
        {
	        // Prüfung Hardware
	        value = 0;
	        if (!CheckConnect())
		        return false;
	        if (!usbSpi.ClrCS())
		        return false;

	        // Hardware-Kommando zum Lesen des Status-Registers aussenden
	        if (!usbSpi.WriteByte(flashStatusRead))
		        return false;

	        if (!usbSpi.ReadByte(out value))
		        return false;
	        if (!usbSpi.SetCS())
		        return false;
	        return true;
        }

        #endregion
    }
}
