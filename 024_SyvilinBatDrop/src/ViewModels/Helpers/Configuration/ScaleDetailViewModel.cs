/*
 * Holds scale settings as ReactiveUI properties that notify observers through
 * RaiseAndSetIfChanged. The constructor sets defaults and builds two commands that switch AutoMode
 * between its two values. IsEqualTo compares the notifying settings and passes the nested Modbus
 * and Gsm objects to their own IsEqualTo. The Property region holds plain auto-properties that
 * raise no notification and are not compared.
 */
using Bat2.Module.Model.Enums;
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Unit = Bat2.Module.Model.Enums.Unit;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

public class ScaleDetailViewModel : ReactiveObject, IChangable<ScaleDetailViewModel>
{
    private Unit units;
    private AutoMode autoMode;
    private JumpMode jumpMode;
    private Backlight backlight;
    private ModbusViewModel modbus;
    private GsmViewModel gsm;
    public ScaleDetailViewModel()
    {
        this.Units = Unit.Undefined;
        this.AutoMode = AutoMode.WithGain;
        this.JumpMode = JumpMode.Disabled;
        this.Backlight = Backlight.Auto;
        this.Modbus = new ModbusViewModel();
        this.Gsm = new GsmViewModel();
        // The command parameter is ignored, and the change goes through the AutoMode setter, so
        // observers hear of it only if the mode was WithoutGain before.
        this.UseAutomaticGainOnCommand = ReactiveCommand.Create<object>(_ => this.AutoMode = AutoMode.WithGain);
        this.UseAutomaticGainOffCommand = ReactiveCommand.Create<object>(_ => this.AutoMode = AutoMode.WithoutGain);
    }
    /// <summary>
    /// RaiseAndSetIfChanged writes the field and raises PropertyChanged only when the new value
    /// differs, as in every notifying property here.
    /// </summary>
    public Unit Units { get => this.units; set => this.RaiseAndSetIfChanged(ref this.units, value); }
    public AutoMode AutoMode { get => this.autoMode; set => this.RaiseAndSetIfChanged(ref this.autoMode, value); }
    public JumpMode JumpMode { get => this.jumpMode; set => this.RaiseAndSetIfChanged(ref this.jumpMode, value); }
    public Backlight Backlight { get => this.backlight; set => this.RaiseAndSetIfChanged(ref this.backlight, value); }
    public ModbusViewModel Modbus { get => this.modbus; set => this.RaiseAndSetIfChanged(ref this.modbus, value); }
    public GsmViewModel Gsm { get => this.gsm; set => this.RaiseAndSetIfChanged(ref this.gsm, value); }
    /// <summary>
    /// Written out in full because the alias at the top makes a bare Unit mean the units enum.
    /// </summary>
    public ReactiveCommand<object, System.Reactive.Unit> UseAutomaticGainOnCommand { get; }
    public ReactiveCommand<object, System.Reactive.Unit> UseAutomaticGainOffCommand { get; }
    public bool IsEqualTo(ScaleDetailViewModel other)
    {
        // Null gives false and the same instance gives true. Otherwise all six settings must
        // match, and this instance's Modbus and Gsm must be non-null because their IsEqualTo is
        // called on them.
        return other is not null && (ReferenceEquals(this, other) ||
                                     (this.Units.IsEqual(other.Units)
                                         && this.AutoMode.IsEqual(other.AutoMode)
                                         && this.JumpMode.IsEqual(other.JumpMode)
                                         && this.Backlight.IsEqual(other.Backlight)
                                         && this.Modbus.IsEqualTo(other.Modbus)
                                         && this.Gsm.IsEqualTo(other.Gsm)));
    }
    #region Property
    public object ScaleName { get; set; }
    public Language Language { get; set; }
    public Country Country { get; set; }
    public bool UsePounds { get; set; }
    public bool UseUniformity { get; set; }
    public DateFormat DateFormat { get; set; }
    public bool Use12HoursFormat { get; set; }
    public int BacklightIntensity { get; set; }
    public int DisplayTurnOff { get; set; }
    #endregion
    #region ICommand
    /// <summary>
    /// Here Unit resolves through the file's alias to the enum, not to System.Reactive.Unit, in
    /// both type arguments.
    /// </summary>
    public ReactiveCommand<Unit, Unit> TurnOffDisplayOffCommand { get; }
    public ReactiveCommand<Unit, Unit> TurnOffDisplayOnCommand { get; }
    public ReactiveCommand<Unit, Unit> TimeFormatCommand { get; }
    public ReactiveCommand<Unit, Unit> PreferredStatisticsCommand { get; }
    public ReactiveCommand<Unit, Unit> UnitsCommand { get; }
    #endregion   
}
