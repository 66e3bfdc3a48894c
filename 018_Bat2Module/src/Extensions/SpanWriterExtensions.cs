/*
 * Writer-side counterparts to the reader extensions: byte and big-endian ushort arrays,
 * fixed-width ASCII fields, and a byte checksum over bytes already written.
 */
using System;
using System.Linq;
using SpanDex;

namespace Bat2.Module.Extensions
{
    internal static class SpanWriterExtensions
    {
        public static void WriteByteArray(this ref SpanWriter writer, byte[] data)
        {
            foreach (var value in data)
            {
                writer.WriteByte(value);
            }
        }

        public static void WriteUInt16Array(this ref SpanWriter writer, ushort[] data)
        {
            foreach (var value in data)
            {
                writer.WriteUInt16BigEndian(value);
            }
        }

        public static void WriteAsciiString(this ref SpanWriter writer, string value, int length)
        {
            // Null becomes empty, then the text is padded with spaces and cut to length: "ab" at
            // length 4 gives "ab  ", and "abcdef" gives "abcd".
            writer.WriteAsciiString((value ?? string.Empty).PadRight(length).Substring(0, length));
        }

        public static void WriteAsciiStringArray(this ref SpanWriter writer, string[] values, int count, int stringLength)
        {
            var arr = values ?? Array.Empty<string>();

            // Always writes count fields; entries missing from values, or a null array, become
            // blank fields.
            for (var x = 0; x < count; x++)
            {
                writer.WriteAsciiString(arr.Length > x ? arr[x] : null, stringLength);
            }
        }

        public static byte CheckSum(this ref SpanWriter writer, int from, int to)
        {
            byte checksum = 0;
            for (var x = from; x < to; x++)
            {
                // Byte addition wraps, so the result is the sum of the bytes from index from up
                // to, but not including, to, modulo 256.
                checksum += writer.Span[x];
            }
            return checksum;
        }
    }
}
