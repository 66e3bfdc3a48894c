namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using System;

using Drop.Extensions;
using Drop.Models.Enums;
using Drop.ViewModels.Helpers;

using ReactiveUI;

/// <summary>
/// Wi-Fi reporting settings: the Ethernet settings plus the network's SSID, password and security.
/// Change detection compares the current values against a DeepClone snapshot using IsEqualTo.
/// </summary>
[Serializable]
public class WifiViewModel : EthernetViewModel, IChangable<WifiViewModel>, ICloneable
{
  #region Constructors

  /// <summary>
  /// Defaults as EthernetViewModel's, with an empty SSID and password and no security.
  /// </summary>
  public WifiViewModel()
  {
    Ssid = string.Empty;
    Password = string.Empty;
    SecurityType = SecurityType.None;
  }

  #endregion


  #region Properties

  private string ssid;
  public string Ssid
  {
    get => ssid; set => this.RaiseAndSetIfChanged(ref ssid, value);
  }
  private string password;
  public string Password
  {
    get => password; set => this.RaiseAndSetIfChanged(ref password, value);
  }
  private SecurityType securityType;
  public SecurityType SecurityType
  {
    get => securityType; set => this.RaiseAndSetIfChanged(ref securityType, value);
  }

  #endregion

  public new WifiViewModel DeepClone() =>
    new()
    {
      Enable = Enable,
      DhcpEnable = DhcpEnable,
      Address = Address,
      Mask = Mask,
      Gateway = Gateway,
      Dns = Dns,
      Mac = Mac,
      ServerAddress = ServerAddress,
      Token = Token,
      Ssid = Ssid,
      Password = Password,
      SecurityType = SecurityType
    };

  #region methods

  public new object Clone() => DeepClone();

  /// <summary>
  /// The Ethernet settings and the three Wi-Fi ones are compared; the commands take no part in equality.
  /// </summary>
  public bool IsEqualTo(WifiViewModel other) =>
    base.IsEqualTo(other) &&
    (ReferenceEquals(this, other) ||
     (Ssid.IsEqual(other.Ssid) &&
      Password.IsEqual(other.Password) &&
      SecurityType.IsEqual(other.SecurityType)));

  #endregion
}
