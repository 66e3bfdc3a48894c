/*
 * Holds the Ethernet settings edited in the Bat2Connect template view. Every property raises a
 * ReactiveUI change notification, so bound controls stay in step. Two commands copy a
 * ToggleSwitch's IsOn state into Enable and DhcpEnable. DeepClone builds an independent copy and
 * IsEqualTo compares all nine settings field by field, so a copy taken earlier can be compared
 * with the live object to tell whether anything was edited.
 */
namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using System;
using System.Reactive;

using Drop.Extensions;
using Drop.ViewModels.Helpers;

using MahApps.Metro.Controls;

using ReactiveUI;
using System.Reactive.Linq;



[Serializable]
public class EthernetViewModel : ReactiveObject, IChangable<EthernetViewModel>, ICloneable
{
  #region Constructors

  /// <summary>
  /// Sets the starting state: the interface disabled, DHCP on, static network fields preset and the
  /// address, MAC, server and token empty.
  /// </summary>
  public EthernetViewModel()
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

    // The command parameter must be the ToggleSwitch control itself, because the handler reads its
    // IsOn value; a null parameter would throw here.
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
    get => enable; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref enable, value);
  }
  private bool dhcpEnable;
  public bool DhcpEnable
  {
    get => dhcpEnable; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref dhcpEnable, value);
  }
  private string address;
  public string Address
  {
    get => address; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref address, value);
  }
  private string mask;
  public string Mask
  {
    get => mask; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref mask, value);
  }
  private string gateway;
  public string Gateway
  {
    get => gateway; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref gateway, value);
  }
  private string dns;
  public string Dns
  {
    get => dns; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref dns, value);
  }
  private string mac;
  public string Mac
  {
    get => mac; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref mac, value);
  }
  private string serverAddress;
  public string ServerAddress
  {
    get => serverAddress; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref serverAddress, value);
  }
  private string token;
  public string Token
  {
    get => token; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref token, value);
  }

  #endregion

  /// <summary>
  /// The object initializer runs after the constructor, so the clone first gets the default values
  /// and its own commands bound to itself, and then every setting is overwritten with this
  /// instance's value.
  /// </summary>
  public EthernetViewModel DeepClone() =>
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
      Token = Token
    };

  #region methods

  /// <summary>
  /// Satisfies ICloneable by returning the same deep copy, typed as object.
  /// </summary>
  public object Clone() => DeepClone();

  /// <summary>
  /// Null is never equal and the same reference is equal at once; otherwise all nine settings must
  /// match, while the two commands take no part in the comparison.
  /// </summary>
  public bool IsEqualTo(EthernetViewModel other) =>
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
      Token.IsEqual(other.Token)));

  #endregion
}
