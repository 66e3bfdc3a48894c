using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    /// <summary>
    /// Both is first, so default(SaveUpon) is Both.
    /// </summary>
    public enum SaveUpon {
        [EnumMember(Value = "both")]
        Both,
        [EnumMember(Value = "weighing")]
        Weighing
    }
}
