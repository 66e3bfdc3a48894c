/*
 * Holds the RS-485 serial settings, defaulting to address 2, Speed.S9600, even parity, Modbus RTU,
 * no reply delay and a silent interval of 50. Read and Write share one 10-byte order: address, a
 * four-byte speed, parity, a big-endian 16-bit reply delay, silent interval and protocol.
 */
using Bat2.Module.Extensions;
using Bat2.Module.Model.Enums;

using SpanDex;

namespace Bat2.Module.Model;

public class Rs485
{
    public const byte DefaultAddress = 2;

    public const Speed DefaultSpeed = Speed.S9600;

    public const Parity DefaultParity = Parity.Even;

    public const Protocol DefaultProtocol = Protocol.ModbusRtu;

    public const byte MinReplyDelay = 0x00;
    public const ushort MaxReplyDelay = 9999;
    public const ushort DefaultReplyDelay = 0;

    public const byte MinSilentInterval = 1;
    public const byte MaxSilentInterval = byte.MaxValue;
    public const byte DefaultSilentInterval = 50;

    public byte Address { get; internal set; }

    public Speed Speed { get; internal set; }

    public Parity Parity { get; internal set; }

    public ushort ReplyDelay { get; internal set; }

    public byte SilentInterval { get; internal set; }

    public Protocol Protocol { get; internal set; }

    public Rs485()
    {
        Address = DefaultAddress;

        Speed = DefaultSpeed;

        Parity = DefaultParity;

        ReplyDelay = DefaultReplyDelay;

        SilentInterval = DefaultSilentInterval;

        Protocol = DefaultProtocol;
    }

    /// <summary>
    /// 1 + 4 + 1 + 2 + 1 + 1 = 10 bytes; the speed alone takes four bytes, unlike the other enums.
    /// </summary>
    internal static int Size() => 1                               // Byte Address
                                  + sizeof(uint)                  // TRs485Speed Speed 
                                  + sizeof(byte)                  // TRs485Parity Parity 
                                  + sizeof(ushort)                // Word ReplyDelay 
                                  + sizeof(byte)                  // Byte SilentInterval 
                                  + sizeof(byte);                 // TRs485FyrmatNetwork FyrmatNetwork /Added for version 7.4; 

    internal static Rs485 Read(ref SpanReader reader)
    {
        return new Rs485
        {
            Address = reader.ReadByte(),
            Speed = reader.ReadEnum<Speed>(),
            Parity = reader.ReadEnum<Parity>(),
            ReplyDelay = reader.ReadUInt16BigEndian(),
            SilentInterval = reader.ReadByte(),
            Protocol = reader.ReadEnum<Protocol>(),
        };
    }

    internal static void Write(Rs485 self, ref SpanWriter writer)
    {
        writer.WriteByte(self.Address);
        // The speed is written as its enum's numeric value in four big-endian bytes. Parity and
        // Protocol are cast to one byte each, so their values must stay within 0 to 255.
        writer.WriteUInt32BigEndian((uint)self.Speed);
        writer.WriteByte((byte)self.Parity);
        writer.WriteUInt16BigEndian(self.ReplyDelay);
        writer.WriteByte(self.SilentInterval);
        writer.WriteByte((byte)self.Protocol);
    }
}
