/*
 * Mixed is the only member and also the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum Sex {
        [EnumMember(Value = "mixed")]
        Mixed
    }
}
