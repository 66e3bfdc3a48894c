using System.Runtime.Serialization;

namespace Api.Common.Models.Enums
{
    /// <summary>
    /// Defines SavingMode
    /// </summary>
    [DataContract]
    public enum SavingMode
    {
        // Automatic data saving: no evalutaion and categorisation at the end of day and no export to AS400, only this tablet PC will collects data. The data will be send to tablet for data synchronisation, but AS files will be generated
        [EnumMember(Value = "automatic")]
        Automatic,

        // Manual data saving: evaluation and categorisation of the collected data. Users cannot usethe system if some data manual processing is pending.
        [EnumMember(Value = "manual")]
        Manual,

        // Manual data saving with sex: same as manual, but sorting categories are not permitted andcategorisation is done only between male and female sex.
        [EnumMember(Value = "manualBySex")]
        ManualBySex
    }
}
