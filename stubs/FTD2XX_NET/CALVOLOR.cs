// Stand-in for the FTDI D2XX driver's managed wrapper (not served here, and the driver is Windows
// hardware). With the environment variable BAT2_SIMULATED_MODULE set it lists one device, the
// simulated BAT2 memory module reader (SimulatedModule.cs); otherwise it reports no device attached,
// so every open fails and every I/O call answers FT_DEVICE_NOT_OPENED. Only the members this project
// calls.
namespace FTD2XX_NET
{
    public class CALVOLOR
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        }

        public enum FT_PURGE : byte
        {
            FT_PURGE_RX = 0x01,
            FT_PURGE_TX = 0x02
        }

        public enum FT_FLOW_CONTROL : ushort
        {
            FT_FLOW_NONE = 0x0000,
            FT_FLOW_RTS_CTS = 0x0100,
            FT_FLOW_DTR_DSR = 0x0200,
            FT_FLOW_XON_XOFF = 0x0400
        }

        public class FT_DEVICE_INFO_NODE
        {
            public uint Flags;
            public uint ID;
            public uint LocId;
            public string SerialNumber;
            public string Description;
        }

        private SimulatedModule module;

        public bool IsOpen { get; protected set; }

        private FT_STATUS Opened => module == null ? FT_STATUS.FT_DEVICE_NOT_OPENED : FT_STATUS.FT_OK;

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = SimulatedModule.IsAttached ? 1u : 0u;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (SimulatedModule.IsAttached && devicelist.Length > 0)
            {
                devicelist[0] = SimulatedModule.Node();
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByIndex(uint index) => Open(index == 0);

        public FT_STATUS OpenByLocation(uint location) => Open(location == SimulatedModule.LocationId);

        private FT_STATUS Open(bool found)
        {
            if (!found || !SimulatedModule.IsAttached)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            module = new SimulatedModule(SimulatedModule.ImagePath);
            IsOpen = true;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            module = null;
            IsOpen = false;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDescription(out string description)
        {
            description = module == null ? string.Empty : SimulatedModule.Description;
            return Opened;
        }

        public FT_STATUS GetSerialNumber(out string serialNumber)
        {
            serialNumber = module == null ? string.Empty : SimulatedModule.SerialNumber;
            return Opened;
        }

        /// <summary>
        /// These setters ignore their arguments and only report whether a module is open; the FTDI
        /// wrapper passes them to the chip.
        /// </summary>
        public FT_STATUS SetLatency(byte latency) => Opened;

        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) => Opened;

        public FT_STATUS SetBitMode(byte mask, byte bitMode)
        {
            if (module != null)
            {
                module.BitMode = bitMode;
            }
            return Opened;
        }

        public FT_STATUS SetBaudRate(uint baudRate) => Opened;

        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) => Opened;

        public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff) => Opened;

        public FT_STATUS SetDTR(bool enable) => Opened;

        public FT_STATUS SetRTS(bool enable) => Opened;

        public FT_STATUS SetBreak(bool enable) => Opened;

        public FT_STATUS Purge(uint purgeMask)
        {
            if (module != null && (purgeMask & (uint)FT_PURGE.FT_PURGE_RX) != 0)
            {
                module.PurgeReceived();
            }
            return Opened;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
        {
            rxQueue = module == null ? 0 : (uint)module.ReceivedCount;
            return Opened;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (module == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            module.Write(dataBuffer, numBytesToWrite);
            // Every byte counts as written; the FTDI wrapper reports what the driver actually
            // wrote.
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = module == null ? 0 : (uint)module.Read(dataBuffer, (int)numBytesToRead);
            return Opened;
        }
    }
}
