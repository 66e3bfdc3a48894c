using System.Runtime.Serialization;

namespace Bat.Api.Models.Enums
{
    /// <summary>
    /// Scope of a bird: internal, or public (only public ones can be published and released).
    /// </summary>
    [DataContract]
    public enum Scope
    {
        [EnumMember(Value = "internal")]
        Internal,

        [EnumMember(Value = "public")]
        Public
    }
}
