using System;
using System.Runtime.Serialization;

namespace Communication.Contract.Wcf.DataContracts.Device
{
    /// <summary>
    /// A device (a scale, by its uid) to add to, update in or delete from the cloud.
    /// </summary>
    [DataContract]
    public class DeviceNotification
    {
        [DataMember]
        public string Uid { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Guid? LocationId { get; set; }

        [DataMember]
        public DeviceAction Action { get; set; }
    }

    [DataContract]
    public enum DeviceAction
    {
        [EnumMember]
        None,
        [EnumMember]
        Add,
        [EnumMember]
        Update,
        [EnumMember]
        Delete
    }

    /// <summary>
    /// Weighing commands of a BAT2 scale, as an external configuration names them.
    /// </summary>
    [DataContract]
    public enum WeighingCommand
    {
        [EnumMember]
        Start,
        [EnumMember]
        Stop,
        [EnumMember]
        Pause,
        [EnumMember]
        Unpause
    }
}
