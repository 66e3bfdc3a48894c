using System.Runtime.Serialization;

namespace Api.Common.Models.Enums
{
    /// <summary>
    /// Defines SortingMode
    /// </summary>
    [DataContract]
    public enum SortingMode
    {
        // No sorting criteria (overweight only)
        [EnumMember(Value = "none")]
        None = 0,

        // Grading based on lightweight and heavy weight
        [EnumMember(Value = "lightHeavy")]
        LightHeavy,

        // Grading based on lightweight, OK weight and heavy weight
        [EnumMember(Value = "lightOkHeavy")]
        LightOkHeavy,

        // Grading based on user defined categories
        [EnumMember(Value = "categorization")]
        Categorization,

        // Grading based on user defined finishing score
        [EnumMember(Value = "fleshingScore")]
        FleshingScore

    }
    
}
