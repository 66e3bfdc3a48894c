/*
 * Modbus framing choice; ModbusEthernetMaster rejects anything but these two values.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Modbus.Common.Parameters
{
    [DataContract]
    public enum PacketMode
    {
        [EnumMember]
        RTU = 0,
        [EnumMember]
        ASCII = 1,
    }
}
