/*
 * _24hours has an underscore because identifiers cannot start with a digit.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum MovingAverage {
        [EnumMember(Value = "24hours")]
        _24hours,
        [EnumMember(Value = "off")]
        Off
    }
}
