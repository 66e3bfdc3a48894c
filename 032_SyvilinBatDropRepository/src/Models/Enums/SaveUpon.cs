using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    /// <summary>
    /// This is the only member, so default(SaveUpon) is Both.
    /// </summary>
    public enum SaveUpon {
        [EnumMember(Value = "both")]
        Both
    }
}
