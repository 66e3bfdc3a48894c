using System.Runtime.Serialization;

namespace Bat.Api.Models.Enums
{
    /// <summary>
    /// How a device sample was taken.
    /// </summary>
    [DataContract]
    public enum SampleType
    {
        [EnumMember(Value = "automatic")]
        Automatic,

        [EnumMember(Value = "manual")]
        Manual
    }
}
