/*
 * Configuration layout versions stored as ushort codes; v16x is the builder default.
 */
namespace Bat2.Module.Model.Enums
{
    public enum ConfigVersion : ushort
    {
        v11x = 0x0110,
        v15x = 0x0150,
        v16x = 0x0160
    }
}
