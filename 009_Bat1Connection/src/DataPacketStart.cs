/*
 * Handles the six-byte header of a data packet: a start byte, two little-endian 16-bit sizes and a
 * header byte (1+2+2+1 = 6 = Size). Read and Write share this field order, so a written header
 * parses back to the same values. Parse decodes from the start of a byte array.
 */
using SpanDex;

namespace Bat1.Connection
{
    public class DataPacketStart
    {
        public const int Size = 6;

        public byte Start { get; set; }

        public ushort Size1 { get; set; }

        public ushort Size2 { get; set; }

        public byte Header { get; set; }

        public static DataPacketStart Parse(byte[] data)
        {
            var reader = new SpanReader(data);
            return Read(ref reader);    
        }

        public static DataPacketStart Read(ref SpanReader reader)
        {
            // Initializer members are evaluated top to bottom, which fixes the byte order consumed
            // from the reader.
            return new DataPacketStart()
            {
                Start = reader.ReadByte(),
                Size1 = reader.ReadUInt16LittleEndian(),
                Size2 = reader.ReadUInt16LittleEndian(),
                Header = reader.ReadByte(),
            };
        }

        public static void Write(DataPacketStart self, ref SpanWriter writer)
        {
            if (self == null)
            {
                throw new System.ArgumentNullException(nameof(self));
            }

            writer.WriteByte(self.Start);
            // Little-endian, so a Size1 of 0x0102 is written as bytes 02 01.
            writer.WriteUInt16LittleEndian(self.Size1);
            writer.WriteUInt16LittleEndian(self.Size2);
            writer.WriteByte(self.Header);
        }
    }
}
