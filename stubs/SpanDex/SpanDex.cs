// Stand-in for the SpanDex package (not served here): a sequential reader and writer over bytes,
// with only the members this project calls.
using System;
using System.Buffers.Binary;
using System.Text;

namespace SpanDex
{
    public ref struct SpanReader
    {
        private readonly ReadOnlySpan<byte> span;

        public SpanReader(ReadOnlySpan<byte> span)
        {
            this.span = span;
            Cursor = 0;
        }

        public SpanReader(byte[] data) : this(new ReadOnlySpan<byte>(data))
        {
        }

        public int Cursor { get; private set; }

        public int Length => span.Length;

        public ReadOnlySpan<byte> ReadSpan(int count)
        {
            var result = span.Slice(Cursor, count);
            Cursor += count;
            return result;
        }

        public void Advance(int count) => ReadSpan(count);

        public byte ReadByte() => ReadSpan(1)[0];

        public ushort ReadUInt16BigEndian() => BinaryPrimitives.ReadUInt16BigEndian(ReadSpan(2));

        public ushort ReadUInt16LittleEndian() => BinaryPrimitives.ReadUInt16LittleEndian(ReadSpan(2));

        public int ReadInt32BigEndian() => BinaryPrimitives.ReadInt32BigEndian(ReadSpan(4));

        public uint ReadUInt32BigEndian() => BinaryPrimitives.ReadUInt32BigEndian(ReadSpan(4));

        public uint ReadUInt32LittleEndian() => BinaryPrimitives.ReadUInt32LittleEndian(ReadSpan(4));

        public string ReadAsciiString(int count) => Encoding.ASCII.GetString(ReadSpan(count).ToArray());
    }

    public struct SpanWriter
    {
        private readonly byte[] buffer;

        public SpanWriter(int size)
        {
            buffer = new byte[size];
            Cursor = 0;
        }

        public int Cursor { get; private set; }

        public Span<byte> Span => buffer;

        public byte[] ToArray() => (byte[])buffer.Clone();

        private Span<byte> Next(int count)
        {
            var result = new Span<byte>(buffer, Cursor, count);
            Cursor += count;
            return result;
        }

        public void WriteByte(byte value) => Next(1)[0] = value;

        public void WriteUInt16BigEndian(ushort value) => BinaryPrimitives.WriteUInt16BigEndian(Next(2), value);

        public void WriteUInt16LittleEndian(ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(Next(2), value);

        public void WriteInt32BigEndian(int value) => BinaryPrimitives.WriteInt32BigEndian(Next(4), value);

        public void WriteUInt32BigEndian(uint value) => BinaryPrimitives.WriteUInt32BigEndian(Next(4), value);

        public void WriteUInt32LittleEndian(uint value) => BinaryPrimitives.WriteUInt32LittleEndian(Next(4), value);

        public void WriteAsciiString(string value) => Encoding.ASCII.GetBytes(value).CopyTo(Next(value.Length));
    }
}
