namespace Syvilin.Bat.Drop.Models.Enums;

/// <summary>
/// Wi-Fi security of a Bat2 Connect scale.
/// </summary>
public enum SecurityType
{
    None,
    Wpa_Wpa2_personal,
    Wep,
    Wpa_Wpa2_Enterprise
}
