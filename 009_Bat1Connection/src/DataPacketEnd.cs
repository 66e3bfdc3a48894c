/*
 * Handles the two-byte trailer of a data packet, a checksum byte followed by an end byte, through
 * SpanDex readers and writers. Parse wraps a byte array in a reader and delegates to Read, so both
 * paths decode identically.
 */
using SpanDex;

namespace Bat1.Connection
{
    public class DataPacketEnd
    {
        public const int Size = 2;

        public byte Crc { get; set; }

        public byte End { get; set; }

        public static DataPacketEnd Parse(byte[] data)
        {
            var reader = new SpanReader(data);
            return Read(ref reader);    
        }

        public static DataPacketEnd Read(ref SpanReader reader)
        {
            // Initializer members run in order, so Crc is consumed before End, matching the order
            // Write emits them.
            return new DataPacketEnd()
            {
                Crc = reader.ReadByte(),
                End = reader.ReadByte(),
            };
        }

        public static void Write(DataPacketEnd self, ref SpanWriter writer)
        {
            if (self == null)
            {
                throw new System.ArgumentNullException(nameof(self));
            }

            writer.WriteByte(self.Crc);
            writer.WriteByte(self.End);
        }
    }
}
