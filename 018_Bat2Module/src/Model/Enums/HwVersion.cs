/*
 * Hardware module codes. The internal 11x variant numbers the same modules differently and has no
 * NoModule or MBridge entry.
 */
namespace Bat2.Module.Model.Enums
{
    public enum HwVersion: byte
    {
        NoModule = 0,
        Gsm = 1,
        Modbus = 2,
        MBridge = 3,
        DacsLw1 = 4,
        DacsAcs6 = 5
    }

    internal enum HwVersion11x : byte
    {
        Gsm = 0,
        DacsLw1 = 1,
        Modbus = 2,
        DacsAcs6 = 3
    }
}
