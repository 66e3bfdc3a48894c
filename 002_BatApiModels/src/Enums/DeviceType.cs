using System.Runtime.Serialization;

namespace Bat.Api.Models.Enums
{
    /// <summary>
    /// Kind of a device: a terminal (the computer that collects data) or a sensor (a scale) under it.
    /// </summary>
    [DataContract]
    public enum DeviceType
    {
        [EnumMember(Value = "terminal")]
        Terminal,

        [EnumMember(Value = "sensor")]
        Sensor
    }
}
