/*
 * Sets how often data is sent; Day serializes as "every_day".
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum SendingFrequency {
        [EnumMember(Value = "every_day")]
        Day,

        [EnumMember(Value = "every_week")]
        Week
    }
}
