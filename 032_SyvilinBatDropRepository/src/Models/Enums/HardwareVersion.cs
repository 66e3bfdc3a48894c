/*
 * Lists device and module kinds; values follow declaration order from zero, so reordering changes
 * their numbers.
 */
namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum HardwareVersion {
        NoModule,
        Gsm,
        Modbus,
        MBridge,
        DacsLw1,
        DacsAcs6,
        Bat2Connect,
        Unknown,
        Bat1,
        Bat1Db4,
        Bat2,
        Bat2Db8,
        Bat2Wifi
    }
}
