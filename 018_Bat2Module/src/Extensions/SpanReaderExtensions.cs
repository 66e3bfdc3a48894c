/*
 * Adds readers to SpanReader for big-endian floats, fixed-count arrays, enums and fixed-width
 * ASCII strings. Each call advances the reader by exactly the bytes it consumes, so calls must
 * follow the field order of the data.
 */
using System;
using System.Globalization;
using System.Linq;
using SpanDex;

namespace Bat2.Module.Extensions
{
    internal static class SpanReaderExtensions
    {
        public static float ReadFloat(this ref SpanReader reader)
        {
            var data = reader.ReadSpan(4).ToArray();
            // BitConverter uses the host byte order, so reversing the four bytes decodes a
            // big-endian float on a little-endian host.
            Array.Reverse(data);
            return BitConverter.ToSingle(data, 0);
        }

        public static ushort[] ReadUInt16Array(this ref SpanReader reader, int count)
        {
            var data = new ushort[count];
            for (var x = 0; x < data.Length; x++)
            {
                data[x] = reader.ReadUInt16BigEndian();
            }

            return data;
        }

        public static byte[] ReadByteArray(this ref SpanReader reader, int count)
        {
            var data = new byte[count];
            for (var x = 0; x < data.Length; x++)
            {
                data[x] = reader.ReadByte();
            }

            return data;
        }

        public static TEnum ReadEnum<TEnum>(this ref SpanReader reader) where TEnum : Enum
        {
            // Enums backed by uint take four big-endian bytes; every other underlying type takes a
            // single byte.
            var value = Enum.GetUnderlyingType(typeof(TEnum)).Name == typeof(uint).Name
                ? reader.ReadUInt32BigEndian().ToString()
                : reader.ReadByte().ToString();

            // The number is turned into its decimal text and parsed back into the enum.
            return (TEnum)Enum.Parse(typeof(TEnum), value.ToString(CultureInfo.InvariantCulture));
        }

        public static string[] ReadAsciStringArray(this ref SpanReader reader, int count, int stringLength)
        {
            var data = new string[count];
            for (var x = 0; x < data.Length; x++)
            {
                // Each field is exactly stringLength bytes, and its padding spaces are trimmed.
                data[x] = reader.ReadAsciiString(stringLength).Trim();
            }

            return data;
        }
    }
}
