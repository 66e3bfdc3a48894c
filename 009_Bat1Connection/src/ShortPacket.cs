/*
 * Handles a fixed eight-byte short packet: a start byte, a command byte, little-endian 32-bit
 * data, a checksum byte and an end byte (1+1+4+1+1 = 8 = Size). Read and Write share this field
 * order, so a written packet parses back unchanged. Parse decodes from offset zero of a byte
 * array, and Write rejects a null packet before touching the writer.
 */
using SpanDex;

namespace Bat1.Connection
{
    public class ShortPacket
    {
        public const int Size = 8;

        public byte Start { get; set; }

        public byte Cmd { get; set; }

        public uint Data { get; set; }

        public byte Crc { get; set; }

        public byte End { get; set; }

        public static ShortPacket Parse(byte[] data)
        {
            var reader = new SpanReader(data);
            return Read(ref reader);    
        }

        public static ShortPacket Read(ref SpanReader reader)
        {
            return new ShortPacket()
            {
                Start = reader.ReadByte(),
                Cmd = reader.ReadByte(),
                Data = reader.ReadUInt32LittleEndian(),
                Crc = reader.ReadByte(),
                End = reader.ReadByte()
            };
        }

        public static void Write(ShortPacket self, ref SpanWriter writer)
        {
            if (self == null)
            {
                throw new System.ArgumentNullException(nameof(self));
            }

            writer.WriteByte(self.Start);
            writer.WriteByte(self.Cmd);
            // Data 0x00000102 is written as bytes 02 01 00 00.
            writer.WriteUInt32LittleEndian(self.Data);
            writer.WriteByte(self.Crc);
            writer.WriteByte(self.End);
        }
    }
}
