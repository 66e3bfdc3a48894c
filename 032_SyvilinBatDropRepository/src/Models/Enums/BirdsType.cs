/*
 * Lists bird categories; each EnumMember value is the lowercase name written in serialized data,
 * and Broilers is the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum BirdsType {
        [EnumMember(Value = "broilers")]
        Broilers,

        [EnumMember(Value = "parents")]
        Parents,

        [EnumMember(Value = "layers")]
        Layers,

        [EnumMember(Value = "turkeys")]
        Turkeys,

        [EnumMember(Value = "custom")]
        Custom
    }
}
