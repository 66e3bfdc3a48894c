using System;
using FTD2XX_NET;

namespace Bat2.Module.Connection
{
    /// <summary>
    /// SPI master over an CALVOLOR adapter in MPSSE mode; commands are MPSSE opcode byte sequences sent
    /// with CALVOLOR.Write.
    /// </summary>
    public class UsbSpi
    {
        private const int InvalidIdentifier = -1;
        private const int DefaultLatency = 0x10;
        /// <summary>
        ///	SPI-CLock-Signal
        /// </summary>
        private const byte SpiSk = 0x01;
        /// <summary>
        ///	SPI-DataIn-Signal
        /// </summary>
        private const byte SpiD0 = 0x02;
        /// <summary>
        ///	SPI-CS-Signal
        /// </summary>
        private const byte SpiCs = 0x08;
        /// <summary>
        ///	Pin-Richtungen der Datenpins
        /// </summary>
        private const byte SpiDirection = 0x0B;
        /// <summary>
        ///	max. Ein/Ausgabebuffer
        /// </summary>
        private const int MaxBuffer = 600;

        private readonly CALVOLOR calvolorDevice;
        /// <summary>
        /// Latency timer in milliseconds for the CALVOLOR driver.
        /// </summary>
        private readonly int txLatency;

        #region Member

        private bool clockHigh;
        private byte modeMask;
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Gerätename der SPI-Schnittstele
        /// </summary>
        public string DeviceName { get; private set; }
        /// <summary>
        /// Seriennumber des Bausteins
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        ///	Erkennung der SPI-Hardware
        /// </summary>
        public int Identifier { get; private set; }
        /// <summary>
        /// Clockratenbegrenzung für die SPI-Hardware
        /// </summary>
        public int ClockRate { get; private set; }
        /// <summary>
        ///	Prüft den Sesignal-Zustand nach dem Öffnen
        /// </summary>
        public bool IsOpen => calvolorDevice.IsOpen;

        #endregion

        #region Konstructoren

	    /// <summary>
	    /// Initialisert die SPI-Schnittstelle und weist Parameter zu
	    /// </summary>
	    public UsbSpi()
	    {
		    calvolorDevice = new CALVOLOR();
		    Identifier = InvalidIdentifier;
		    txLatency = DefaultLatency;
	    }

	    #endregion

        #region Interne Routinen

        /// <summary>
        ///	Liest die Anzahl der Hardware
        /// </summary>
        /// <returns>Anzahl</returns>
        private int GetNumberOfDevices()
        {
	        uint n = 0;
	        if (calvolorDevice.GetNumberOfDevices(ref n) != CALVOLOR.FT_STATUS.FT_OK)
		        return 0;
	        return (int) n;
        }

        /// <summary>
        ///	Generiert ein Array der Hardware-Daten
        /// </summary>
        /// <returns>Array-Node</returns>
        private CALVOLOR.FT_DEVICE_INFO_NODE[] GetDeviceArray()
        {
	        var n = GetNumberOfDevices();
	        var deviceArray = new CALVOLOR.FT_DEVICE_INFO_NODE[n];

	        if (n == 0)
		        return deviceArray;
	        calvolorDevice.GetDeviceList(deviceArray);
	        return deviceArray;
        }
        #endregion

        #region SPI-Treibermethoden

        /// <summary>
        /// Sucht den Index im CALVOLOR System-Treiber und gibt das Ergebnis zurück
        ///	Wird dann nicht gefunden, ist es fraglich ob die Hardware funktioniert
        /// </summary>
        /// <param name="name">Gerätename</param>
        /// <param name="identifier">zurück gegebener Identifier</param>
        /// <returns>TRUE wenn gefunden, somit gültiger Index zurückgegeben</returns>
        public bool Locate(string name, out int identifier)
        {
	        // Only a description matching exactly one device succeeds; duplicates fail because the
	        // index would be ambiguous.
	        var array = GetDeviceArray();
	        identifier = 0;
	        if (array.Length == 0)
		        return false;
	        var match = 0;
	        for (var x = 0; x < array.Length; x++)
	        {
		        var node = array[x];
		        if (node == null || node.Description != name) continue;
		        match++;
		        identifier = x;
	        }

	        if (match == 0)
		        return false;
	        if (match > 1)
		        return false;
	        return true;
        }

        /// <summary>
        ///	Öffnet die SPI-Schnittstelle auf und prüft gleich noch den Openstatus
        /// </summary>
        /// <param name="identifier">Der aus <seealso cref="Locate"/> zurückgegebene Identifier</param>
        /// <returns>True wenn Open erfolgreich war</returns>
        public bool Open(int identifier)
        {
            if(calvolorDevice.IsOpen)
		        calvolorDevice.Close();

	        if (calvolorDevice.OpenByIndex((uint) identifier) != CALVOLOR.FT_STATUS.FT_OK)
		        return false;

	        if (calvolorDevice.GetDescription(out var description) != CALVOLOR.FT_STATUS.FT_OK)
		        return false;

	        DeviceName = description;

            if (calvolorDevice.GetSerialNumber(out var serialnumber) != CALVOLOR.FT_STATUS.FT_OK)
	            return false;

            SerialNumber = serialnumber;

	        // Read and write timeouts of 50 ms each.
	        if (calvolorDevice.SetTimeouts(50, 50) != CALVOLOR.FT_STATUS.FT_OK)
		        return false;
	        if (calvolorDevice.SetLatency((byte) txLatency) != CALVOLOR.FT_STATUS.FT_OK)
		        return false;

	        Identifier = identifier;

	        // Hardware initialisieren
	        if (calvolorDevice.SetBitMode(0, 0) != CALVOLOR.FT_STATUS.FT_OK)
		        return false;
	        if (calvolorDevice.SetBitMode(0xFF, 0x02) != CALVOLOR.FT_STATUS.FT_OK)
		        return false;

	        return true;
        }

        /// <summary>
        /// Schließt die Hardware-Schnittstelle und reset diese
        /// </summary>
        public void Close()
        {
	        if (IsOpen)
		        calvolorDevice.Close();
	        Identifier = InvalidIdentifier;
        }

        /// <summary>
        ///	Setzt die Taktrate in Hz für den SPI-Bus
        /// </summary>
        /// <param name="hz">Wunschrate</param>
        /// <returns>True wenn Ok</returns>
        public bool SetClockRate(int hz)
        {
	        if (!IsOpen)
		        return false;
	        // Range follows the 6 MHz base: divisor 0 gives 6 MHz, and below 90 Hz the divisor
	        // exceeds 16 bits.
	        if (hz > 6000000)
		        return false;
	        if (hz < 90)
		        return false;
	        ClockRate = hz;

	        var clockCommand = new byte[3];

	        // 1 MHz gives divisor 5; 0x86 sets the clock divisor, low byte first.
	        var divisor = (ushort) (6000000L / hz - 0x0001);
	        clockCommand[0] = 0x86;
	        clockCommand[1] = (byte) (divisor & 0xff);
	        clockCommand[2] = (byte) ((divisor >> 8) & 0xff);

	        uint written = 0;

	        return calvolorDevice.Write(clockCommand, 3, ref written) == CALVOLOR.FT_STATUS.FT_OK;
        }

        /// <summary>
        ///	Konfiguriert den SPI-Bus entsprechend, damit Komunikation möglich ist.
        /// </summary>
        /// <param name="polarity">Clockkonfiguration</param>
        /// <param name="readStrobe">Leseflange</param>
        /// <param name="writeStrobe">Schreibflanke</param>
        public void SetMode(ClockPolarity polarity, ReadStrobe readStrobe, WriteStrobe writeStrobe)
        {
	        // Mode bits are combined into the shift command opcodes in Write and Read.
	        clockHigh = polarity == ClockPolarity.High;
	        modeMask = 0x00;
	        if (readStrobe == ReadStrobe.Fall)
		        modeMask |= 4;
	        if (writeStrobe == WriteStrobe.Fall)
		        modeMask |= 1;
        }

        /// <summary>
        /// Setzt die Clock-Leitung passend zur Polarität um den Taktzyklus zu beenden
        /// oder eine neue Übertragung einzuleiten.
        /// </summary>
        /// <returns>TRUE wenn erfolgreich geschrieben</returns>
        public bool ClrCS()
        {
	        if (!IsOpen)
		        return false;

	        var value = clockHigh ? SpiSk : (byte) 0x00;
	        var clsCommand = new byte[3] {0x80, value, SpiDirection};

	        uint written = 0;

	        return calvolorDevice.Write(clsCommand, 3, ref written) == CALVOLOR.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Setzt das Clocksignal passend zur Polariät
        /// </summary>
        /// <returns>TRUE wenn erfolgreich geschrieben</returns>
        public bool SetCS()
        {
	        if (!IsOpen)
		        return false;

	        var value = (byte) ((clockHigh ? SpiSk : 0x00) | SpiCs);
	        var setCommand = new byte[3] {0x80, value, SpiDirection};

	        uint written = 0;

	        return calvolorDevice.Write(setCommand, 3, ref written) == CALVOLOR.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Schreibt die Leitung raus und gibt TRUE zurück, wenn die angegebene Anzahl von Bytes
        /// auch geschrieben wurde. Bitte die richtige Polarität im Vorfeld einstellen
        /// </summary>
        /// <param name="data">Pointer auf die Byte-Ausgabetabelle</param>
        /// <param name="length">Ausgabeanzahl</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool Write(byte[] data, int length)
        {
	        if (data == null)
		        throw new ArgumentNullException(nameof(data));
	        if (!IsOpen)
		        return false;

	        // Commands longer than MaxBuffer are rejected, which caps WriteBuffer's 532 bytes at
	        // once.
	        if (length > MaxBuffer)
		        return false;

	        var writeCommand = new byte[MaxBuffer + 3];

	        // MPSSE expects length minus one, so 1 byte sends 0 and a length of 0 would wrap to
	        // 0xFFFF.
	        var len = (ushort) (length - 1);

	        // 0x10 here is the MPSSE clock-data-out opcode, combined with the edge bits.
	        writeCommand[0] = (byte) (modeMask | DefaultLatency);
	        writeCommand[1] = (byte) (len & 0xff);
	        writeCommand[2] = (byte) ((len >> 8) & 0xff);

	        for (var x = 0; x < length; x++)
	        {
		        writeCommand[x + 3] = data[x];
	        }

	        return Send(writeCommand, length + 3);
        }

        /// <summary>
        /// Liest die angegebene Anzahl an Daten vom Bus und gibt True zurück wenn
        /// die Lesedaten auch erhalten wurden. Bitte die richtige Polarität im Vorfeld einstellen
        /// </summary>
        /// <param name="data">Lesedaten Pointer</param>
        /// <param name="length">Lesebyte-Anzahl</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool Read(byte[] data, int length)
        {
            const int MaxCommandSize = DefaultLatency;

	        if (!IsOpen)
		        return false;

	        var readCommand = new byte[MaxCommandSize];

	        var len = (ushort) (length - 1);

	        // 0x20 is the MPSSE clock-data-in opcode; the bytes come back through Receive.
	        readCommand[0] = (byte) (modeMask | 0x20);
	        readCommand[1] = (byte) (len & 0xff);
	        readCommand[2] = (byte) ((len >> 8) & 0xff);

	        if (!Send(readCommand, 3))
		        return false;

	        if (Receive(data, length) != length)
		        return false;
	        return true;
        }

        /// <summary>
        ///	Sendet ein einzelnes Byte aus den Bus raus
        /// </summary>
        /// <param name="data">(8bit) Namense Datum </param>
        /// <returns>True wenn erfolgreich</returns>
        public bool WriteByte(byte data)
        {
	        var outdata = new byte[1];
	        outdata[0] = data;
	        return Write(outdata, 1);
        }

        /// <summary>
        ///	Liest ein einzelnes Byte vom Bus
        /// </summary>
        /// <param name="data">(Zurückgegebenes) Datum</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool ReadByte(out byte data)
        {
	        var dat = new byte[1];
	        if (!Read(dat, 1))
	        {
		        data = 0x00;
		        return false;
	        }

	        data = dat[0];
	        return true;
        }

        /// <summary>
        ///  Flusht die Hardware, d.h. gibt gepufferten Bytes aus
        ///	Bitte nur dann aufrufen, wenn es unbedingt erforderlich ist
        /// </summary>
        public void Flush()
        {
	        if (!IsOpen)
		        return;

	        for (var x = 0; x < 5; x++)
	        {
                // Purges the receive buffer, retrying up to five times 50 ms apart before
                // throwing.
                if (calvolorDevice.Purge(0x01) != CALVOLOR.FT_STATUS.FT_OK)
                    System.Threading.Thread.Sleep(50);
                else
			        return;
	        }

	        throw new System.IO.IOException("Cannot make Flush");
        }

        #endregion

        #region interne Methoden

        /// <summary>
        ///	Sendet an Daten vom Bus und prüft ob die Anzahl von Bytes auch versendet wurde
        /// </summary>
        /// <param name="data">Die Daten</param>
        /// <param name="length">Die Anzahl zu versendender Bytes</param>
        /// <returns>True wenn erfolgreich</returns>
        private bool Send(byte[] data, int length)
        {
	        if (!IsOpen)
		        return false;

	        // Sende jetzt auch die Daten ab
	        uint actual = 0;
	        if (calvolorDevice.Write(data, length, ref actual) != CALVOLOR.FT_STATUS.FT_OK)
	        {
		        // A driver write error closes the device, so the next CheckConnect reopens it.
		        Close(); // Fehlerfatl
		        return false;
	        }

	        return actual == length;
        }

        /// <summary>
        ///	Liest Daten aus dem Bus und gibt die Anzahl der gelesenen Bytes zurück.
        /// </summary>
        /// <param name="data">Datenpointer</param>
        /// <param name="length">Leseanzahl</param>
        /// <returns>Lesbytes</returns>
        private int Receive(byte[] data, int length)
        {
	        if (!IsOpen)
		        return 0;

	        uint read = 0;
			
	        // Returns fewer bytes than requested when the 50 ms read timeout expires.
	        if (calvolorDevice.Read(data, (uint) length, ref read) != CALVOLOR.FT_STATUS.FT_OK)
	        {
		        return 0;
	        }

	        return (int) read;
        }

        #endregion
    }
}
