/*
 * Serializable link settings; ModbusEthernetMaster uses Protocol to pick framing, ReplyDelay as
 * read and write timeout, and Repetitions as the retry count.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Modbus.Common.Parameters
{
    [DataContract]
    public class CommunicationParameters
    {
        [DataMember]
        public int Speed { get; set; }

        [DataMember]
        public int ReplyDelay { get; set; }

        [DataMember]
        public int SilentInterval { get; set; }

        [DataMember]
        public Parity Parity { get; set; }

        [DataMember]
        public int Repetitions { get; set; }

        [DataMember]
        public PacketMode Protocol { get; set; }
    }
}
