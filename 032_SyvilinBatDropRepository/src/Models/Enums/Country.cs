/*
 * Lists supported countries, each serialized as its two-letter ISO 3166 code; UnitedStates is
 * first, so default(Country) is UnitedStates.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum Country {

        [EnumMember(Value = "US")]
        UnitedStates,
        [EnumMember(Value = "CZ")]
        Czechia,
        [EnumMember(Value = "SK")]
        Slovakia,
        [EnumMember(Value = "FR")]
        France,
        [EnumMember(Value = "JP")]
        Japan,
        [EnumMember(Value = "ES")]
        Spain,
        [EnumMember(Value = "DE")]
        Germany
    }
}
