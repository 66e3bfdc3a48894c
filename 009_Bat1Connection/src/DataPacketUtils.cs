/*
 * Holds the frame marker bytes for short and data packets and computes the full data-packet
 * length; for example, maxData 64 gives 6 + 64 + 2 = 72.
 */
namespace Bat1.Connection
{
    public static class DataPacketUtils
    {
        public static byte ShortStart => 0x99;
        public static byte ShortEnd => 0x88;

        public static byte DataStart => 0x77;
        public static byte DataEnd => 0x66;

        public static int PacketSize(int maxData)
        {
            return DataPacketStart.Size + maxData + DataPacketEnd.Size;
        }
    }

}
