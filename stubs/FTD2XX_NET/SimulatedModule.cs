// Stand-in for a BAT2 memory module in its USB reader: an FTDI converter described as
// "SYVILIN USB Reader A" whose MPSSE engine clocks SPI bytes to the module's AT45DB161 flash (4096
// pages of 528 bytes). The flash is kept in the image file named by the environment variable
// BAT2_SIMULATED_MODULE: 2 MiB, the first 512 bytes of each page one after the other (the layout
// FlashManager.SaveFlashToFile writes); the 16 spare bytes of a page are not kept. A missing file is
// an erased module (every byte 0xFF), written the first time a page is programmed.
using System;
using System.Collections.Generic;
using System.IO;

namespace FTD2XX_NET
{
    internal sealed class SimulatedModule
    {
        public const string VariableName = "BAT2_SIMULATED_MODULE";
        public const string Description = "SYVILIN USB Reader A";
        public const string SerialNumber = "SIMBAT2A";
        public const uint LocationId = 0x0111;
        public const uint DeviceId = 0x04036010;

        private const int PageSize = 528;
        private const int Pages = 4096;
        private const int StoredPageSize = 512;

        // MPSSE commands: set the low GPIO byte (value, direction), set the clock divisor, bad command.
        private const byte SetDataBitsLowByte = 0x80;
        private const byte SetClockDivisor = 0x86;
        private const byte BadCommand = 0xFA;
        private const byte MpsseMode = 0x02;
        private const byte ChipSelect = 0x08;

        // AT45DB commands.
        private const byte StatusRead = 0xD7;
        private const byte ContinuousArrayRead = 0xE8;
        private const byte Buffer1Write = 0x84;
        private const byte Buffer1ToPageWithErase = 0x83;
        private const byte PageToBuffer1 = 0x53;

        /// <summary>
        /// Ready, density code 1011 (16 Mbit), 528-byte pages.
        /// </summary>
        private const byte Status = 0xAC;

        private readonly string path;
        private readonly byte[] memory = new byte[Pages * PageSize];
        private readonly byte[] buffer1 = new byte[PageSize];
        private readonly List<byte> command = new List<byte>();
        private readonly Queue<byte> received = new Queue<byte>();
        private bool selected;
        private int readAddress;

        public static string ImagePath => Environment.GetEnvironmentVariable(VariableName);

        public static bool IsAttached => !string.IsNullOrEmpty(ImagePath);

        public byte BitMode { get; set; }

        public int ReceivedCount => received.Count;

        public SimulatedModule(string path)
        {
            this.path = path;
            for (var i = 0; i < memory.Length; i++)
            {
                memory[i] = 0xFF;
            }

            if (!File.Exists(path))
            {
                return;
            }

            var image = File.ReadAllBytes(path);
            for (var page = 0; page < Pages && page * StoredPageSize < image.Length; page++)
            {
                Array.Copy(image, page * StoredPageSize, memory, page * PageSize, Math.Min(StoredPageSize, image.Length - page * StoredPageSize));
            }
        }

        public static CALVOLOR.FT_DEVICE_INFO_NODE Node() => new CALVOLOR.FT_DEVICE_INFO_NODE
        {
            ID = DeviceId,
            LocId = LocationId,
            SerialNumber = SerialNumber,
            Description = Description
        };

        /// <summary>
        /// Runs the MPSSE commands in the bytes written; outside MPSSE mode the bytes go nowhere.
        /// </summary>
        public void Write(byte[] data, int length)
        {
            var i = 0;
            while (BitMode == MpsseMode && i < length)
            {
                var opcode = data[i];
                if (opcode == SetDataBitsLowByte)
                {
                    SetSelected((data[i + 1] & ChipSelect) == 0);
                    i += 3;
                }
                else if (opcode == SetClockDivisor)
                {
                    i += 3;
                }
                else if ((opcode & 0x82) == 0 && (opcode & 0x30) != 0)
                {
                    // Clock bytes out (bit 4) and/or in (bit 5); the length is sent minus one.
                    var count = data[i + 1] + (data[i + 2] << 8) + 1;
                    i += 3;
                    for (var n = 0; n < count; n++)
                    {
                        var incoming = Exchange((opcode & 0x10) != 0 ? data[i++] : (byte?)null);
                        if ((opcode & 0x20) != 0)
                        {
                            received.Enqueue(incoming);
                        }
                    }
                }
                else
                {
                    received.Enqueue(BadCommand);
                    received.Enqueue(opcode);
                    i++;
                }
            }
        }

        public int Read(byte[] data, int length)
        {
            var n = 0;
            while (n < length && received.Count > 0)
            {
                data[n++] = received.Dequeue();
            }

            return n;
        }

        public void PurgeReceived() => received.Clear();

        private int Page => ((command[1] << 16) | (command[2] << 8) | command[3]) >> 10 & 0xFFF;

        private int Offset => ((command[2] << 8) | command[3]) & 0x3FF;

        private void SetSelected(bool value)
        {
            if (selected && !value && command.Count >= 4)
            {
                // The chip starts a transfer or a program when its select is released.
                if (command[0] == PageToBuffer1)
                {
                    Array.Copy(memory, Page * PageSize, buffer1, 0, PageSize);
                }
                else if (command[0] == Buffer1ToPageWithErase)
                {
                    Array.Copy(buffer1, 0, memory, Page * PageSize, PageSize);
                    Store(Page);
                }
            }

            if (selected != value)
            {
                command.Clear();
            }

            selected = value;
        }

        /// <summary>
        /// One SPI byte: the byte the flash sends back while the master sends <paramref name="mosi"/>
        /// (null when the master only reads).
        /// </summary>
        private byte Exchange(byte? mosi)
        {
            if (!selected)
            {
                return 0xFF;
            }

            byte miso = 0xFF;
            if (command.Count > 0 && command[0] == StatusRead)
            {
                miso = Status;
            }
            else if (command.Count >= 8 && command[0] == ContinuousArrayRead)
            {
                miso = memory[readAddress];
                readAddress = (readAddress + 1) % memory.Length;
            }

            if (mosi is byte value)
            {
                command.Add(value);
                if (command.Count == 4 && command[0] == ContinuousArrayRead)
                {
                    readAddress = (Page * PageSize + Offset) % memory.Length;
                }
                else if (command.Count > 4 && command[0] == Buffer1Write)
                {
                    buffer1[(Offset + command.Count - 5) % PageSize] = value;
                }
            }

            return miso;
        }

        private void Store(int page)
        {
            if (!File.Exists(path))
            {
                var image = new byte[Pages * StoredPageSize];
                for (var p = 0; p < Pages; p++)
                {
                    Array.Copy(memory, p * PageSize, image, p * StoredPageSize, StoredPageSize);
                }

                File.WriteAllBytes(path, image);
                return;
            }

            using (var file = new FileStream(path, FileMode.Open, FileAccess.Write))
            {
                file.Seek(page * StoredPageSize, SeekOrigin.Begin);
                file.Write(memory, page * PageSize, StoredPageSize);
            }
        }
    }
}
