/*
 * Serializable parity choice carried in CommunicationParameters, with default values 0, 1 and 2.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Modbus.Common.Parameters
{
    [DataContract]
    public enum Parity
    {
        [EnumMember]
        None,
        [EnumMember]
        Odd,
        [EnumMember]
        Even
    }
}
