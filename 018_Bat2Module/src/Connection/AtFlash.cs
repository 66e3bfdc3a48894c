using System;

namespace Bat2.Module.Connection
{
    /// <summary>
    /// Byte-addressed flash on top of page commands, using 512 bytes of each page and buffer 1 as a
    /// write cache.
    /// </summary>
    public class AtFlash : At45Dbxx
    {
        /// <summary>
        /// Physikalische Sektorgröße zu verwendung
        /// </summary>
        public const int FlashVirtualPage = 512;

        /// <summary>
        /// Flash-Größe in Bytes
        /// </summary>
        public const int FlashSize = 2097152;

        /// <summary>
        /// keine gültige Adresse im Flash
        /// </summary>
        private const ushort InvalidPage = 0xFFFF;

        /// <summary>
        ///	Mittels des Schreibcaches gefüllte Page im Flash
        /// </summary>		
        private ushort WritePage;

        /// <summary>
        ///	Schreibcachefüllstand
        /// </summary>		
        private ushort WriteOffset;

        #region Address-Geneierierung

        /// <summary>
        /// Low nine bits: offset inside a 512-byte virtual page, e.g. 0x1234 gives 0x34.
        /// </summary>
        private static ushort MkBufferAddress(uint a)
        {
	        /*
		       Erzeugt im 9bit Page-Buffer Addresse .
		        Die Buffer-Low-Adress für Page-Bit 9 (Bit0)
		        der Address-Bits im SPI-Kommando
		        <param name="b">Byte-Address</param>
		        return Buffernummer
	         */
	        return (ushort) (a & 0x01FF);
        }

        /// <summary>
        /// Remaining bits are the page: 0x1234 gives page 9.
        /// </summary>
        private static ushort MkPageAddress(uint a)
        {
	        /*
		        Erzeugt im 9bit Page-Adresse
		        Die Buffer-Low-Adress für Page-Bit 10 (Bit1)
						<param name="p">Byte-Address</param>
		        return Page-Nummer
	         */
	        return (ushort) (a >> 0x0009);
        }

        #endregion
        /// <summary>
        ///	Im Konstruktor wird das AT45DB initialisiert.
        /// </summary>
        public AtFlash()
        {
	        WritePage = InvalidPage;
	        WriteOffset = 0x0000;
        }

        /// <summary>
        ///	Liest Daten im Flash an der angegebenen Byte-Addresse
        /// </summary>
        /// <param name="address">Byte-Address im Flash</param>
        /// <param name="data">Pointer auf die Speichererweiterung</param>
        /// <param name="length">Länge</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool Read(int address, out byte[] data, int length)
        {
	        // Zero length returns false with null data.
	        uint t;
	        if (length == 0)
	        {
		        data = null;
		        return false;
	        }
	        var page = MkPageAddress((uint) address);
	        var buffer = MkBufferAddress((uint) address);

	        // Bytes left in the first page: address 500 leaves 12, then whole pages follow.
	        var frm = FlashVirtualPage - buffer;

	        var u = 0;
	        if (frm > length) frm = (ushort) length;

	        data = new byte[length];
	        do
	        {
		        var d = new byte[frm];
		        if (!ReadArray(page, buffer, d, frm))
			        return false;
		        for (t = 0; t < frm; t++)
			        data[u + t] = d[t];
		        length -= frm;
		        u += frm;
		        // Later chunks start at offset 0 of the next page.
		        page++;
		        buffer = 0;
		        frm = length;
		        if (frm > FlashVirtualPage) frm = FlashVirtualPage;
	        } while (length > 0);

	        return true;
        }

        /// <summary>
        ///	Schreibt Daten im Flash an der angegebenen Byte-Addresse
        /// </summary>
        /// <param name="address">Byte-Address im Flash</param>
        /// <param name="data">Pointer auf die Daten</param>
        /// <param name="length">Länge</param>
        /// <returns>True wenn erfolgreich</returns>
        public bool Write(int address, byte[] data, int length)
        {
	        if (data == null)
		        throw new ArgumentNullException(nameof(data));
	        uint t;

	        if (length == 0)
		        return false;

	        var page = MkPageAddress((uint) address);

	        // Switching pages saves the cached page first and loads the target, so bytes not
	        // written in it keep their flash contents.
	        if (page != WritePage)
	        {
		        // Die neue Flashpage ist unterschiedlich, Cache muss gewechselt werden
		        SwapBuffer(WritePage, page); // Cache auf Ziel schreiben und Quelle aus Flash holen
	        }

	        WritePage = page;
	        WriteOffset = MkBufferAddress((uint) address);

	        // Cache ist in der passenden Page, Daten dort schreiben 
	        // ab hier ACHTUNG auch den 2.Sektor in min. Flashlayout beachten
	        var frm = FlashVirtualPage - WriteOffset;
	        var u = 0;

	        if (frm > length)
		        // Reststück ist kleiner als Pagegröße, reicht also noch aus
		        frm = (ushort) length;
	        else
	        {
		        // Mind. 1 Page ist fällig
		        do
		        {
			        var d = new byte[frm];
			        for (t = 0; t < frm; t++)
				        d[t] = data[u + t];
			        if (!WriteBuffer(WriteOffset, d, frm))
				        return false;
			        // Each completed page is saved immediately and the next page loaded into the
			        // cache.
			        if (!SwapBuffer(WritePage, (ushort) (WritePage + 1)))
				        return false; // Cache auf Ziel schreiben und Quelle aus Flash holen
			        length -= frm;
			        u += frm;
			        WritePage++;
			        WriteOffset = 0;
			        frm = length;
			        if (frm > FlashVirtualPage) frm = FlashVirtualPage;
		        } while (frm == FlashVirtualPage);
	        }

	        if (frm > 0)
	        {
		        var d = new byte[frm];
		        for (t = 0; t < frm; t++)
			        d[t] = data[u + t];
		        if (!WriteBuffer(WriteOffset, d, frm))
			        return false;
		        WriteOffset += (ushort) frm;
	        }
	        else
	        {
		        // Ending exactly at a page boundary leaves nothing cached, so the cache is marked
		        // invalid.
		        WritePage = InvalidPage; // letzter Schreibzugriff war genau Pagealigned
	        }

	        return true;
        }


        /// <summary>
        /// Durch diesen Aufruf wird die derzeit im Cache gefüllte Flashseite auf das Flash geschrieben.
        /// Die Flashseite im Cache wird daran futsch!.
        /// </summary>
        /// <returns>True wenn erfolgreich</returns>
        public bool Flush()
        {
	        // Toten Thread (INvalid) aus Flash einlesen und damit neutral machen
	        if (!SwapBuffer(WritePage, InvalidPage))
		        return false;
	        WritePage = InvalidPage;
	        return true;
        }

        #region Interne Methoden

        /// <summary>
        /// A page at or above FlashPages is skipped, so InvalidPage on either side means nothing to
        /// save or load.
        /// </summary>
        private bool SwapBuffer(ushort oldPage, ushort newPage)
        {
	        // Schreibt den internen Buffer1 in die alte Page
	        if (oldPage < FlashPages)
	        {
		        if (!SaveBuffer(oldPage))
			        return false;
		        if (!WaitForReady())
			        return false;
	        }

	        // Die unbedingt vorhanden sein muß
	        if (newPage >= FlashPages)
		        return true; // Vor vollständig runden Durchlauf dürfen nur kleiner 4095 sein
	        if (!LoadBuffer(newPage))
		        return false;
	        if (!WaitForReady())
		        return false;
	        return true;
        }

        #endregion
    }
}
