/*
 * A weight correction between two day numbers, stored as five bytes: two big-endian ushort days
 * and one correction byte in tenths.
 */
using Bat2.Module.Extensions;
using SpanDex;

namespace Bat2.Module.Model
{
    public class WeightCorrection
    {
        public ushort Day1 { get; internal set; }
        public ushort Day2 { get; internal set; }
        public float Correction { get; internal set; }

        internal static int Size()
        {
            return 2 + 2 + 1;
        }

        internal static WeightCorrection Read(ref SpanReader reader)
        {
            // A stored byte of 15 reads as a correction of 1.5.
            return new()
            {
                Day1 = reader.ReadUInt16BigEndian(),
                Day2 = reader.ReadUInt16BigEndian(),
                Correction = reader.ReadByte().AsFloat()
            };
        }

        internal static void Write(WeightCorrection self, ref SpanWriter writer)
        {
            writer.WriteUInt16BigEndian(self.Day1);
            writer.WriteUInt16BigEndian(self.Day2);
            // Correction is rounded to tenths; values below zero or above 25.5 throw when
            // converted.
            writer.WriteByte(self.Correction.AsByte());
        }
    }
}
