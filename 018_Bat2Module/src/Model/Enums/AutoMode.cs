/*
 * Byte-coded automatic mode: 0 without gain, 1 with gain.
 */
namespace Bat2.Module.Model.Enums
{
    public enum AutoMode : byte
    {
        WithoutGain = 0,
        WithGain = 1,
    }
}
