using System.Runtime.Serialization;

namespace Communication.Contract.Wcf.DataContracts.Device.Configuration
{
    /// <summary>
    /// A scale's configuration as the service reports it.
    /// </summary>
    [DataContract]
    public class DeviceConfiguration
    {
    }
}

namespace Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums
{
    /// <summary>
    /// The BAT2 scale's register map versions.
    /// </summary>
    [DataContract]
    public enum DeviceVersion
    {
        [EnumMember]
        V111,
        [EnumMember]
        V150_NOT_SUPPORTED,
        [EnumMember]
        V153
    }
}

namespace Communication.Contract.Wcf.DataContracts.Device
{
    /// <summary>
    /// A scale's flock as the service reports it.
    /// </summary>
    [DataContract]
    public class Flock
    {
    }
}
