// ReSharper disable MemberCanBePrivate.Global
namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using System;
using System.Reactive;

using Drop.Extensions;
using Drop.Models;
using Drop.Models.Enums;
using Drop.Repository.Models.Enums;
using Drop.ViewModels.Helpers;

using MahApps.Metro.Controls;

using ReactiveUI;


/// <summary>
/// Holds the Modbus serial settings of the template. It uses the same pattern as the Ethernet and
/// GSM models: notifying properties, a toggle command, and a deep copy with a field-by-field
/// comparison.
/// </summary>
[Serializable]
public class ModbusViewModel : ReactiveObject, IChangable<ModbusViewModel>, ICloneable
{
  #region Constructors

  /// <summary>
  /// These defaults apply to every new instance. DeepClone relies on them being overwritten
  /// afterwards by its object initializer.
  /// </summary>
  public ModbusViewModel()
  {
    Enable =false;
    Address = 2;
    BaudRate = ModbusSpeed.S9600;
    Parity = ModbusParity.None;
    Protocol = ModbusProtocol.Rtu;
    ReplyDelay = 50;
    SilentInterval = 0;

    // The parameter must be the ToggleSwitch control itself, since the handler reads its IsOn
    // value.
    EnableCommand = ReactiveCommand.Create<ToggleSwitch>(o => Enable = o.IsOn);
  }

  #endregion

  #region Properties

  public ReactiveCommand<ToggleSwitch, Unit> EnableCommand { get; }


  private bool enable;
  public bool Enable
  {
    get => enable; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref enable, value);
  }
  private int address;
  public int Address
  {
    get => address; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref address, value);
  }
  private ModbusSpeed baudRate;
  public ModbusSpeed BaudRate
  {
    get => baudRate; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref baudRate, value);
  }
  private ModbusParity parity;
  public ModbusParity Parity
  {
    get => parity; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref parity, value);
  }
  private ModbusProtocol protocol;
  public ModbusProtocol Protocol
  {
    get => protocol; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref protocol, value);
  }
  private int replyDelay;
  public int ReplyDelay
  {
    get => replyDelay; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref replyDelay, value);
  }
  private int silentInterval;
  public int SilentInterval
  {
    get => silentInterval; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref silentInterval, value);
  }

  #endregion


  #region Methods

  public object Clone() => DeepClone();
  /// <summary>
  /// Null is never equal and the same reference is equal at once; otherwise all seven settings must
  /// match, while EnableCommand is not compared.
  /// </summary>
  public bool IsEqualTo(ModbusViewModel other) =>
    other != null &&
    (ReferenceEquals(this, other) ||
      (Enable.IsEqual(other.Enable) &&
             Address.IsEqual(other.Address) &&
             BaudRate.IsEqual(other.BaudRate) &&
             Parity.IsEqual(other.Parity) &&
             Protocol.IsEqual(other.Protocol) &&
             ReplyDelay.IsEqual(other.ReplyDelay) &&
             SilentInterval.IsEqual(other.SilentInterval)));

  /// <summary>
  /// Every setting is a bool, an int or an enum, so copying the values gives a fully independent
  /// copy. The clone also gets its own EnableCommand from the constructor.
  /// </summary>
  public ModbusViewModel DeepClone() =>
    new ()
    {
      Enable = Enable,
      Address = Address,
      BaudRate = BaudRate,
      Parity = Parity,
      Protocol = Protocol,
      ReplyDelay = ReplyDelay,
      SilentInterval = SilentInterval
    };

  #endregion
}
