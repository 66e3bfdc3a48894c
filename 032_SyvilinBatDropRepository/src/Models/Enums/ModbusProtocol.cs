/*
 * Selects Modbus framing, ASCII or RTU, serialized in lowercase.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum ModbusProtocol {
        [EnumMember(Value = "ascii")]
        Ascii,

        [EnumMember(Value = "rtu")]
        Rtu
    }
}
