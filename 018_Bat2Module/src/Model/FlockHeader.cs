/*
 * A 13-byte flock header: a number, an 8-character ASCII name and four single-byte settings, read
 * and written in the same order.
 */
using Bat2.Module.Extensions;

using SpanDex;

namespace Bat2.Module.Model;

public class FlockHeader
{
    internal const int FlockNameLength = 8;

    public byte Number { get; internal set; }

    public string Name { get; internal set; }

    public byte UseCurves { get; internal set; }

    public byte UseBothGenders { get; internal set; }

    public byte WeighFrom { get; internal set; }

    public byte WeighTill { get; internal set; }

    /// <summary>
    /// New headers get 255 for Number, WeighFrom and WeighTill and an empty name; 255 lies outside
    /// Flock's 0 to 23 hour range. UseCurves and UseBothGenders stay 0.
    /// </summary>
    public FlockHeader()
    {
        this.Number = byte.MaxValue;
        this.Name = "";
        this.WeighFrom = byte.MaxValue;
        this.WeighTill = byte.MaxValue;
    }

    internal static int Size() => 1 + 8 + 1 + 1 + 1 + 1; // Byte Number + AnsiString[8] Name + Byte UseCurves + Byte UseBothGenders + Byte WeighFrom + Byte WeighTill 

    internal static FlockHeader Read(ref SpanReader reader)
    {
        return new FlockHeader
        {
            Number = reader.ReadByte(),
            Name = reader.ReadAsciiString(FlockNameLength).Trim(),
            UseCurves = reader.ReadByte(),
            UseBothGenders = reader.ReadByte(),
            WeighFrom = reader.ReadByte(),
            WeighTill = reader.ReadByte(),
        };
    }

    internal static void Write(FlockHeader self, ref SpanWriter writer)
    {
        writer.WriteByte(self.Number);
        writer.WriteAsciiString(self.Name, FlockNameLength);
        writer.WriteByte(self.UseCurves);
        writer.WriteByte(self.UseBothGenders);
        writer.WriteByte(self.WeighFrom);
        writer.WriteByte(self.WeighTill);
    }
}
