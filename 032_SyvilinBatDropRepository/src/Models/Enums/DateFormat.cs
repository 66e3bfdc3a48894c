/*
 * Lists date display orders; each EnumMember value spells the pattern and separator, so
 * Dot_DDMMYYYY is written as "DD.MM.YYYY". Slash_MMDDYYYY is the default.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    public enum DateFormat {
        [EnumMember(Value = "MM/DD/YYYY")]
        Slash_MMDDYYYY,

        [EnumMember(Value = "MM-DD-YYYY")]
        Dash_MMDDYYYY,

        [EnumMember(Value = "MM.DD.YYYY")]
        Dot_MMDDYYYY,

        [EnumMember(Value = "DD/MM/YYYY")]
        Slash_DDMMYYYY,

        [EnumMember(Value = "DD-MM-YYYY")]
        Dash_DDMMYYYY,

        [EnumMember(Value = "DD.MM.YYYY")]
        Dot_DDMMYYYY
    }
}
