/*
 * Byte gender codes matching Constants.FemaleIndex and MaleIndex, 0 and 1.
 */
namespace Bat2.Module.Model.Enums
{
    public enum Gender : byte
    {
        Female = 0,
        Male = 1,
    }
}
