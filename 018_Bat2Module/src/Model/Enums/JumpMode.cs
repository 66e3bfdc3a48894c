/*
 * Byte-coded jump mode: enter, leave, both or disabled, numbered 0 to 3.
 */
namespace Bat2.Module.Model.Enums
{
    public enum JumpMode : byte
    {
        Enter = 0,
        Leave = 1,
        Both = 2,
        Disabled = 3,
    }
}
