namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using System;
using System.Reactive;

using Drop.Extensions;
using Drop.Models.Enums;
using Drop.ViewModels.Helpers;

using MahApps.Metro.Controls;

using ReactiveUI;

/// <summary>
/// Wi-Fi reporting settings: the Ethernet settings plus the network's SSID, password and security.
/// Change detection compares the current values against a DeepClone snapshot using IsEqualTo.
/// </summary>
[Serializable]
public class WifiViewModel : ReactiveObject, IChangable<WifiViewModel>, ICloneable
{
  #region Constructors

  /// <summary>
  /// Defaults as EthernetViewModel's, with an empty SSID and password and no security.
  /// </summary>
  public WifiViewModel()
  {
    Enable = false;
    DhcpEnable = true;
    Address = string.Empty;
    Mask = "255.255.255.0";
    Gateway = "192.168.1.1";
    Dns = "1.1.1.1";
    Mac = string.Empty;
    ServerAddress = string.Empty;
    Token = string.Empty;
    Ssid = string.Empty;
    Password = string.Empty;
    SecurityType = SecurityType.None;

    EnableCommand = ReactiveCommand.Create<ToggleSwitch>(o => Enable = o.IsOn);
    EnableDhcpCommand = ReactiveCommand.Create<ToggleSwitch>(o => DhcpEnable = o.IsOn);
  }

  #endregion


  #region Properties

  public ReactiveCommand<ToggleSwitch, Unit> EnableCommand { get; }

  public ReactiveCommand<ToggleSwitch, Unit> EnableDhcpCommand { get; }

  private bool enable;
  public bool Enable
  {
    get => enable; set => this.RaiseAndSetIfChanged(ref enable, value);
  }
  private bool dhcpEnable;
  public bool DhcpEnable
  {
    get => dhcpEnable; set => this.RaiseAndSetIfChanged(ref dhcpEnable, value);
  }
  private string address;
  public string Address
  {
    get => address; set => this.RaiseAndSetIfChanged(ref address, value);
  }
  private string mask;
  public string Mask
  {
    get => mask; set => this.RaiseAndSetIfChanged(ref mask, value);
  }
  private string gateway;
  public string Gateway
  {
    get => gateway; set => this.RaiseAndSetIfChanged(ref gateway, value);
  }
  private string dns;
  public string Dns
  {
    get => dns; set => this.RaiseAndSetIfChanged(ref dns, value);
  }
  private string mac;
  public string Mac
  {
    get => mac; set => this.RaiseAndSetIfChanged(ref mac, value);
  }
  private string serverAddress;
  public string ServerAddress
  {
    get => serverAddress; set => this.RaiseAndSetIfChanged(ref serverAddress, value);
  }
  private string token;
  public string Token
  {
    get => token; set => this.RaiseAndSetIfChanged(ref token, value);
  }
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

  public WifiViewModel DeepClone() =>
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

  public object Clone() => DeepClone();

  /// <summary>
  /// All twelve settings are compared; the commands take no part in equality.
  /// </summary>
  public bool IsEqualTo(WifiViewModel other) =>
    other != null &&
    (ReferenceEquals(this, other) ||
     (Enable.IsEqual(other.Enable) &&
      DhcpEnable.IsEqual(other.DhcpEnable) &&
      Address.IsEqual(other.Address) &&
      Mask.IsEqual(other.Mask) &&
      Gateway.IsEqual(other.Gateway) &&
      Dns.IsEqual(other.Dns) &&
      Mac.IsEqual(other.Mac) &&
      ServerAddress.IsEqual(other.ServerAddress) &&
      Token.IsEqual(other.Token) &&
      Ssid.IsEqual(other.Ssid) &&
      Password.IsEqual(other.Password) &&
      SecurityType.IsEqual(other.SecurityType)));

  #endregion
}
