using System.Runtime.Serialization;

namespace Bat.Api.Models.Enums
{
    /// <summary>
    /// Sex of the birds a growth curve is for.
    /// </summary>
    [DataContract]
    public enum Sex
    {
        [EnumMember(Value = "mixed")]
        Mixed,

        [EnumMember(Value = "male")]
        Male,

        [EnumMember(Value = "female")]
        Female
    }
}
