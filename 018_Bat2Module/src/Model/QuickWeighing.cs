/*
 * Holds a both-genders flag and two initial weights in five bytes, one byte then two 16-bit
 * values, read and written in that order.
 */
using Bat2.Module.Extensions;

using SpanDex;

namespace Bat2.Module.Model;

public class QuickWeighing
{
    public byte UseBothGenders { get; private set; }

    public ushort[] InitialWeight { get; private set; }

    public QuickWeighing()
    {
        InitialWeight = new ushort[2];
    }

    internal static int Size() => 1                          // Byte WquickCfgUseBothGender 
                                   + sizeof(ushort) * 2; // UInt16 WquickCfgMain[2] 

    internal static QuickWeighing Read(ref SpanReader reader)
    {
        var result = new QuickWeighing
        {
            UseBothGenders = reader.ReadByte(),
            InitialWeight = reader.ReadUInt16Array(2)
        };

        return result;
    }

    internal static void Write(QuickWeighing self, ref SpanWriter writer)
    {
        writer.WriteByte(self.UseBothGenders);
        // Size counts exactly two entries, so InitialWeight must keep length 2 for the layout to
        // stay at five bytes.
        writer.WriteUInt16Array(self.InitialWeight);
    }
}
