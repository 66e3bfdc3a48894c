/*
 * Byte-coded weight unit: kilograms 0, pounds 1, undefined 2.
 */
namespace Bat2.Module.Model.Enums
{
    public enum Unit : byte
    {
        Kg = 0,
        Lb = 1,
        Undefined = 2,
    }
}
