using System.Runtime.Serialization;

namespace Bat.Api.Models.Enums
{
    /// <summary>
    /// Whether a growth curve counts days from the birth date or from the mating date.
    /// </summary>
    [DataContract]
    public enum DateType
    {
        [EnumMember(Value = "birth")]
        Birth,

        [EnumMember(Value = "mating")]
        Mating
    }
}
