/*
 * Lists interface languages with their serialized names; DeDe is written as "german".
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum ApplicationLanguage {
        [EnumMember(Value = "english")]
        English,

        [EnumMember(Value = "czech")]
        Czech,
        [EnumMember(Value = "german")]
        DeDe
    }
}
