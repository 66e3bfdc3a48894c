/*
 * Selects Modbus serial parity, serialized in lowercase; None is first and the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum ModbusParity {
        [EnumMember(Value = "none")]
        None,

        [EnumMember(Value = "even")]
        Even,

        [EnumMember(Value = "odd")]
        Odd
    }
}
