using Bat1.Connection;
using Bat1.Connection.Usb;
using SpanDex;
using Xunit;

namespace Syvilin.Tests
{
    public class Bat1ConnectionTests
    {
        [Fact]
        public void ShortPacketRoundTripsWithItsChecksum()
        {
            var packet = new ShortPacket { Start = DataPacketUtils.ShortStart, Cmd = 0x10, Data = 1, End = DataPacketUtils.ShortEnd };
            // The CRC is set before the write so the written bytes include it.
            packet.Crc = UsbPacketAdapter.CalcCrc(ref packet);
            var writer = new SpanWriter(ShortPacket.Size);
            ShortPacket.Write(packet, ref writer);
            var bytes = writer.ToArray();

            // Start 0x99, Cmd, Data as four bytes low first, CRC 0xEE, end 0x88.
            Assert.Equal(new byte[] { 0x99, 0x10, 0x01, 0x00, 0x00, 0x00, 0xEE, 0x88 }, bytes);
            var parsed = ShortPacket.Parse(bytes);
            Assert.Equal(packet.Cmd, parsed.Cmd);
            Assert.Equal(packet.Data, parsed.Data);
            Assert.Equal(0xEE, parsed.Crc);
        }

        [Fact]
        public void DataPacketFramingRoundTrips()
        {
            var start = new DataPacketStart { Start = DataPacketUtils.DataStart, Size1 = 300, Size2 = 300, Header = 7 };
            var writer = new SpanWriter(DataPacketStart.Size + DataPacketEnd.Size);
            DataPacketStart.Write(start, ref writer);
            DataPacketEnd.Write(new DataPacketEnd { Crc = 0x5A, End = DataPacketUtils.DataEnd }, ref writer);
            var bytes = writer.ToArray();

            // 300 is 0x012C, written low byte first, so each size appears as 2C 01.
            Assert.Equal(new byte[] { 0x77, 0x2C, 0x01, 0x2C, 0x01, 7, 0x5A, 0x66 }, bytes);
            var parsedStart = DataPacketStart.Parse(bytes);
            Assert.Equal(300, parsedStart.Size1);
            Assert.Equal(7, parsedStart.Header);
            Assert.Equal(0x5A, DataPacketEnd.Parse(new byte[] { 0x5A, 0x66 }).Crc);
            // 64 payload bytes plus the 6-byte start and the 2-byte end give 72.
            Assert.Equal(72, DataPacketUtils.PacketSize(64));
        }

        [Fact]
        public void UsbAdapterWithoutScaleReportsNotConnected()
        {
            using (var adapter = new UsbPacketAdapter())
            {
                // These checks hold only while no BAT1 scale is plugged in; a connected scale
                // would make GetConnected non-empty.
                Assert.Empty(UsbPacketAdapter.GetConnected());
                Assert.False(adapter.Connect());
                Assert.False(adapter.Send(1, 0));
                Assert.Equal(CommunicationState.NotConnected, adapter.Receive(out _, out _, out _));
            }
        }
    }
}
