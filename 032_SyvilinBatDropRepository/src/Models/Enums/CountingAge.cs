/*
 * Selects how age is counted, in days, weeks or weighings; Days is the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum CountingAge {
        [EnumMember(Value = "days")]
        Days,

        [EnumMember(Value = "weeks")]
        Weeks,
        [EnumMember(Value = "weighing")]
        Weighing
    }
}
