/*
 * Lists languages serialized by their ISO 639-1 two-letter codes, such as "cs" for Czech and "ja"
 * for Japanese; English is the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum Language {
        [EnumMember(Value = "en")]
        English,

        [EnumMember(Value = "cs")]
        Czech,

        [EnumMember(Value = "sk")]
        Slovak,

        [EnumMember(Value = "fr")]
        French,

        [EnumMember(Value = "ja")]
        Japanese,

        [EnumMember(Value = "es")]
        Spanish,

        [EnumMember(Value = "de")]
        German
    }
}
