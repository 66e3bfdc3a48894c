using System.Runtime.Serialization;

namespace Api.Common.Models.Enums
{
    /// <summary>
    /// Defines DataType
    /// </summary>
    [DataContract]
    public enum DataType
    {
        // Automatic data
        [EnumMember(Value = "automatic")]
        Automatic,

        // Manual data
        [EnumMember(Value = "manual")]
        Manual,

        // Source data
        [EnumMember(Value = "source")]
        Source,

        // Category data
        [EnumMember(Value = "category")]
        Category
    }
    
}
