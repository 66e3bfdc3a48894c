/*
 * Reads and writes an external flash module through an AtFlash connection and keeps a copy of the
 * whole chip in rawData. Small reads (version, config section, daily archives) go to fixed
 * addresses and copy what they fetch into that copy. Full dumps and restores walk the chip packet
 * by packet, advancing ReadOffset or WriteOffset on each call. The two-byte big-endian value at
 * address 0 is the layout version, and it is read before the config section or the full flash is
 * parsed. Progress is reported in whole percent through ProgressChanged, and the read and write
 * paths share ReadProgress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bat2.Module.Builders;
using Bat2.Module.Extensions;
using Bat2.Module.Model;
using SpanDex;

namespace Bat2.Module.Connection;

public class FlashManager : IFlashManager
{
    private readonly AtFlash atFlash = new();
    /// <summary>
    /// Buffer the size of the whole chip that packet reads fill and packet writes send; GetRawData
    /// hands out a clone of it, while ReadFlashRawData returns this same array.
    /// </summary>
    private readonly byte[] rawData = new byte[AtFlash.FlashSize];

    private const int MReadPacket = 256;
    private const int MWritePacket = 512;

    private bool disposed;

    public event ProgressChangedEventHandler? ProgressChanged;

    public int ReadProgress { get; private set; }

    public int ReadOffset { get; private set; }

    public int WriteOffset { get; private set; }

    public byte[] GetRawData() => (byte[])rawData.Clone();

    public bool IsModulePresent()
    {
        atFlash.Close(); // Reinitialize connection each time IsModulePresent get called
        return atFlash.Connected();
    }

    public Version? ReadVersion()
    {
        if (!ReadVersion(out ushort version))
            return null;

        // The version bytes are read as hex digits, so 0x0112 gives the strings "1" and "12" and
        // becomes 1.12; a byte with a hex letter, such as 0x0A, does not parse as an int and null
        // is returned.
        if (!int.TryParse((version >> 8).ToString("x"), out int major) ||
            !int.TryParse((version & 0xff).ToString("x"), out int minor))
            return null;

        return new Version(major, minor);
    }

    private bool ReadVersion(out ushort version)
    {
        version = 0;

        if (!atFlash.Connected())
            return false;

        // No point in reading remaining memory to know where Config section ends
        if (!atFlash.Read(0, out byte[]? data, 2)) // Version is 2 bytes
            return false;

        // Save any bytes read to internal data buffer
        data.CopyTo(rawData, 0);

        version = GetVersion(data);

        return true;
    }

    public ConfigSection? ReadConfigSection()
    {
        OnProgressChanged(0);

        if (!ReadVersion(out ushort version))
            return null;

        // The version read first decides how many bytes the config section spans and how
        // ConfigSection.Read lays them out.
        if (!atFlash.Read(0, out byte[]? data, ConfigSection.Size(version)))
            return null;

        OnProgressChanged(100);

        return ConfigSection.Read(data, version);
    }

    public bool WriteConfigSection(IBuilder<ConfigSection>? builder)
        => WriteConfigSection(builder?.Get());

    public bool WriteConfigSection(ConfigSection? configSection)
    {
        if (configSection == null)
            return false;

        // Write to flash memory
        int size = ConfigSection.Size(configSection.Config.Version.Parse());
        // Serializes into a buffer of the expected size; if the writer's cursor ends elsewhere,
        // nothing is sent to the chip.
        var writer = new SpanWriter(size);
        ConfigSection.Write(configSection, ref writer);
        byte[] data = writer.ToArray();

        if (size != writer.Cursor)
            return false;

        if (!atFlash.Connected())
            return false;

        // The section always starts at address 0, and Flush must succeed before the read-back
        // check.
        if (!atFlash.Write(0, data, size) || !atFlash.Flush())
            return false;

        // Verify write was successful
        if (!atFlash.Read(0, out byte[]? readData, size))
            return false;

        // Byte-by-byte comparison of the read-back data with what was sent; any mismatch reports
        // failure even though the chip was already written.
        for (var i = 0; i < size; i++)
        {
            if (readData[i] != data[i])
                return false;
        }

        return true;
    }

    public IEnumerable<Archive> ReadStatistics(CancellationToken cancelToken = new())
    {
        OnProgressChanged(0);

        // Get the flash config version
        if (!ReadVersion(out ushort version))
            return Array.Empty<Archive>();
        const int dataRecordCount = 371;
        var result = new List<Archive>();

        for (var day = 0; day < dataRecordCount; day++)
        {
            if (cancelToken.IsCancellationRequested)
                return result;

            // Daily records start at 0x1000 and are spaced ArchiveDailyInfo.Size() bytes apart, so
            // day 2 sits at 4096 + 2 * that size.
            int address = 4096 + ((day) * ArchiveDailyInfo.Size());

            // A failed read stops the loop, and the archives collected so far are returned.
            if (!atFlash.Read(address, out byte[]? data, Archive.Size()))
                break;

            data.CopyTo(rawData, address);

            SpanReader reader = GetSpanReader(data);
            result.Add(Archive.Read(ref reader));
            // Progress counts finished days out of 371, so after the first day it is 0 percent
            // (100 / 371 truncates) and after the last it is 100.
            OnProgressChanged((int)((double)(day + 1) * 100 / dataRecordCount));
        }

        return result;
    }

    public Flash? ReadFlash(CancellationToken cancelToken = new())
    {
        if (!ReadVersion(out ushort version))
            return null;

        // Fills rawData from address 0 onward; on cancellation the partial buffer is discarded and
        // null is returned.
        byte[] data = ReadFlashRawData(cancelToken);

        if (cancelToken.IsCancellationRequested)
            return null;

        SpanReader reader = GetSpanReader(data);

        return Flash.Read(ref reader, version);
    }

    public byte[] ReadFlashRawData(CancellationToken cancelToken = new())
    {
        if (!atFlash.Connected())
            return Array.Empty<byte>();

        ReadProgress = 0;
        ReadOffset = 0;

        // A marker address of -1 makes progress relative to the whole chip and skips the
        // end-of-records search. The loop also stops when a packet read fails.
        while (ReadPacket(out bool isDone, -1))
        {
            if (isDone || cancelToken.IsCancellationRequested) break;
        }

        return rawData;
    }

    public void WriteFlashRawData(CancellationToken cancelToken = new())
    {
        if (!atFlash.Connected())
            return;

        // Resets the shared percentage so the first write packet raises a progress event.
        ReadProgress = 0;
        WriteOffset = 0;

        while (WritePacket(out bool isDone))
        {
            if (isDone || cancelToken.IsCancellationRequested) break;
        }
    }

    public bool SaveFlashToFile(string fileName, CancellationToken cancelToken = new())
    {
        byte[] data = ReadFlashRawData(cancelToken);

        // ReadOffset equals the buffer length only when every packet was read, so a dump that
        // stopped early is not saved.
        if (cancelToken.IsCancellationRequested || data.Length == 0 || ReadOffset != rawData.Length)
            return false;

        File.WriteAllBytes(fileName, data);

        return File.Exists(fileName);
    }

    public void WriteFileToFlash(string fileName, CancellationToken cancelToken = new())
    {
        byte[] data = File.ReadAllBytes(fileName);
        // The file contents overwrite rawData from offset 0; CopyTo throws if the file is longer
        // than the buffer, and a shorter file leaves the remaining bytes as they were.
        data.CopyTo(rawData, 0);

        WriteFlashRawData(cancelToken);
    }

    public static Flash? ParseRawData(byte[] data)
    {
        // Only a full-size image is accepted, and its layout version comes from its own first two
        // bytes.
        if (data == null || data.Length != AtFlash.FlashSize) // Flash size is always 2Mb
            return null;

        SpanReader reader = GetSpanReader(data);

        return Flash.Read(ref reader, GetVersion(data));
    }

    private bool ReadPacket(out bool done, int markerAddress)
    {
        done = false;

        var packetSize = MReadPacket;
        // FlashSize is a multiple of 256, so every packet is full and the loop ends through the
        // zero-left branch on the next call.
        int bytesLeftToRead = AtFlash.FlashSize - ReadOffset;

        if (bytesLeftToRead == 0)
        {
            done = true;
            return true;
        }

        if (bytesLeftToRead < MReadPacket)
        {
            done = true;
            packetSize = bytesLeftToRead;
        }

        // On a failed read the offset stays put, so a later call retries the same packet.
        if (!atFlash.Read(ReadOffset, out byte[]? data, packetSize))
            return false;

        data.CopyTo(rawData, ReadOffset);

        ReadOffset += packetSize;

        if (markerAddress < 0)
        { 
            OnProgressChanged((double)ReadOffset * 100 / AtFlash.FlashSize);
        }
        else
        {
            // With a marker address, the percentage is measured against that address instead of
            // the chip size.
            OnProgressChanged((double)ReadOffset * 100 / markerAddress);
        }
        if (ReadProgress > 100)
        {
            OnProgressChanged(100);
        }


        if (markerAddress >= 0)
        {
            // Search for the memory marker 0xFE (End of Records)
            for (int location = 0x1000; location < ReadOffset; location += ArchiveDailyInfo.Size())
            {
                if (rawData[location] == 0xFE)
                {
                    done = true;
                }
            }
        }

        return true;
    }



    private bool WritePacket(out bool done)
    {
        done = false;

        var packetSize = MWritePacket;
        var bytesLeftToWrite = AtFlash.FlashSize - WriteOffset;

        if (bytesLeftToWrite == 0)
        {
            done = true;
            return true;
        }

        // Chunks are 512 bytes, and a final chunk under 256 bytes is sent at its remaining length
        // and ends the loop.
        if (bytesLeftToWrite < MReadPacket)
        {
            done = true;
            packetSize = bytesLeftToWrite;
        }

        var data = new byte[packetSize];
        Array.Copy(rawData, WriteOffset, data, 0, packetSize);

        if (!atFlash.Write(WriteOffset, data, packetSize))
            return false;

        WriteOffset += packetSize;

        OnProgressChanged((double)WriteOffset * 100 / AtFlash.FlashSize);

        return true;
    }

    private static SpanReader GetSpanReader(byte[] data) => new SpanReader(new ReadOnlySpan<byte>(data));

    /// <summary>
    /// Big-endian, so first bytes 0x01 and 0x12 give 0x0112.
    /// </summary>
    private static ushort GetVersion(byte[] data) => GetSpanReader(data.Take(2).ToArray()).ReadUInt16BigEndian();

    public void Close()
    {
        atFlash.Close();
    }

    protected virtual void OnProgressChanged(double progress)
    {
        // An event is raised only when the truncated percentage changes, which keeps one per
        // percent at most.
        if (ReadProgress != (int)progress)
        {
            ReadProgress = (int)progress;

            #pragma warning disable CS4014
            // Notify on seperate thread, DO NOT await on main thread
            Task.Factory.StartNew(delegate
            {
                // ReadProgress is read when the task runs, so the value handlers see may already
                // be a later one.
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs { Progress = ReadProgress });
            });
            #pragma warning restore CS4014
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool closeConnection)
    {
        // The flag makes repeated Dispose calls close the connection only once.
        if (!disposed)
        {
            if (closeConnection)
            {
                Close();
            }
            disposed = true;
        }
    }

}
