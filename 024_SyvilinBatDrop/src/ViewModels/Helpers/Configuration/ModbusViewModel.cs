/*
 * Holds the Modbus serial link settings: device address, line speed, parity, protocol, reply delay
 * and silent interval. Each raises a change notification when set, and IsEqualTo compares all six.
 */
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Bat2.Module.Model.Enums;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

public class ModbusViewModel : ReactiveObject, IChangable<ModbusViewModel>
{
    /// <summary>
    /// Defaults for a new instance, so an unconfigured link starts at address 2, 9600, no parity,
    /// Modbus RTU.
    /// </summary>
    public ModbusViewModel()
    {
        Address = 2;
        Speed = Speed.S9600;
        Parity = Parity.None;
        Protocol = Protocol.ModbusRtu;
        ReplyDelay = 0;
        SilentInterval = 50;
    }

    /// <summary>
    /// Address is a byte, so values run from 0 to 255; no range is checked here.
    /// </summary>
    private byte address;

    public byte Address
    {
        get => address;
        set => this.RaiseAndSetIfChanged(ref address, value);
    }

    private Speed speed;

    public Speed Speed
    {
        get => speed;
        set => this.RaiseAndSetIfChanged(ref speed, value);
    }

    private Parity parity;

    public Parity Parity
    {
        get => parity;
        set => this.RaiseAndSetIfChanged(ref parity, value);
    }

    private Protocol protocol;

    public Protocol Protocol
    {
        get => protocol;
        set => this.RaiseAndSetIfChanged(ref protocol, value);
    }

    private ushort replyDelay;

    public ushort ReplyDelay
    {
        get => replyDelay;
        set => this.RaiseAndSetIfChanged(ref replyDelay, value);
    }

    private byte silentInterval;

    public byte SilentInterval
    {
        get => silentInterval;
        set => this.RaiseAndSetIfChanged(ref silentInterval, value);
    }

    /// <summary>
    /// A reference match returns true at once; otherwise all six settings must match through the
    /// IsEqual extension.
    /// </summary>
    public bool IsEqualTo(ModbusViewModel other)
    {
        return other is not null && (
                ReferenceEquals(this, other) || Address.IsEqual(other.Address) &&
                Speed.IsEqual(other.Speed) &&
                Parity.IsEqual(other.Parity) &&
                Protocol.IsEqual(other.Protocol) &&
                ReplyDelay.IsEqual(other.ReplyDelay) &&
                SilentInterval.IsEqual(other.SilentInterval)
            )
            ;
    }
}
