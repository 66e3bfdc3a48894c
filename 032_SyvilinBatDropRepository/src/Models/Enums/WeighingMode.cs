/*
 * Lists weighing modes; UseGrowthCurves serializes as "automatic_with_growth_curve", so its name
 * and serialized value differ. AutomaticWithGain is the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum WeighingMode {
        [EnumMember(Value = "automatic_with_gain")]
        AutomaticWithGain,

        [EnumMember(Value = "automatic_without_gain")]
        AutomaticWithoutGain,

        [EnumMember(Value = "automatic_with_growth_curve")]
        UseGrowthCurves,
        [EnumMember(Value = "manual")]
        Manual
    }
}
