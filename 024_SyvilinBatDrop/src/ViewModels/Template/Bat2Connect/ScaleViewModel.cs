/*
 * Holds one scale's settings as ReactiveUI properties that raise change notifications when they
 * are set, with defaults assigned in the constructor. Commands bound from the view change the
 * boolean settings by comparing a string parameter to "True", and set the display turn-off value
 * to 2 or 0. DeepClone copies the nine settings into a fresh instance, and IsEqualTo compares the
 * same nine values, so a copy can be edited and later checked against the original. The obsolete
 * members are plain auto-properties that take no part in cloning or comparison.
 */
using System;
using System.Reactive;
using ReactiveUI;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers;

#pragma warning disable CS0618

namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

public class ScaleViewModel : ReactiveObject , IChangable<ScaleViewModel> , ICloneable
{
    #region fields
    private string _scaleName;
    private Country _country;
    private Language _language;
    private bool _usePounds;
    private bool _useUniformity;
    private DateFormat _dateFormat;
    private bool _use12HoursFormat;
    private int _displayTurnOff;
    private int _backlightIntensity;
    #endregion
    #region constructor
    /// <summary>
    /// Defaults go through the property setters rather than the fields, so each one raises a change
    /// notification even during construction.
    /// </summary>
    public ScaleViewModel()
    {
        ScaleName = string.Empty;
        Country = Country.UnitedStates;
        Language = Language.English;
        UsePounds = false;
        UseUniformity = true;
        DateFormat = DateFormat.Slash_MMDDYYYY;
        Use12HoursFormat = false;
        DisplayTurnOff = 1;
        BacklightIntensity = 100;
        // The object parameter is ignored, so the command can be bound with any parameter or none.
        TurnOffDisplayOnCommand = ReactiveCommand.Create<object>(_ =>
        {
            DisplayTurnOff = 2;
        });
        TurnOffDisplayOffCommand = ReactiveCommand.Create<object>(_ =>
        {
            DisplayTurnOff = 0;
        });
        // The parameter must be exactly "True" in an ordinal, case-sensitive match; "true", null
        // or any other string sets the flag to false. The next two commands follow the same rule.
        TimeFormatCommand = ReactiveCommand.Create<string>(o => Use12HoursFormat = o == "True");
        PreferredStatisticsCommand = ReactiveCommand.Create<string>(o => UseUniformity = o == "True");
        UnitsCommand = ReactiveCommand.Create<string>(o => UsePounds = o == "True");
    }
    #endregion

    #region public properties

    public ReactiveCommand<object, Unit> TurnOffDisplayOnCommand { get; }
    public ReactiveCommand<object, Unit> TurnOffDisplayOffCommand { get; }
    public ReactiveCommand<string, Unit> TimeFormatCommand { get; }
    public ReactiveCommand<string, Unit> PreferredStatisticsCommand { get; }
    public ReactiveCommand<string, Unit> UnitsCommand { get; }

    public string ScaleName
    {
        get => _scaleName;
        set => this.RaiseAndSetIfChanged(ref _scaleName , value);
    }

    public Country Country {
        get => _country;
        set => this.RaiseAndSetIfChanged(ref _country , value);
    }

    public Language Language
    {
        get => _language;
        set => this.RaiseAndSetIfChanged(ref _language, value);
    }

    public bool UsePounds
    {
        get => _usePounds;
        set => this.RaiseAndSetIfChanged(ref _usePounds, value);
    }

    public bool UseUniformity
    {
        get => _useUniformity;
        set => this.RaiseAndSetIfChanged(ref _useUniformity, value);
    }

    public DateFormat DateFormat
    {
        get => _dateFormat;
        set => this.RaiseAndSetIfChanged(ref _dateFormat, value);
    }

    public bool Use12HoursFormat
    {
        get => _use12HoursFormat;
        set => this.RaiseAndSetIfChanged(ref _use12HoursFormat, value);
    }

    /// <summary>
    /// The constructor starts this at 1, while the two commands only ever set 2 or 0.
    /// </summary>
    public int DisplayTurnOff
    {
        get => _displayTurnOff;
        set => this.RaiseAndSetIfChanged(ref _displayTurnOff, value);
    }

    public int BacklightIntensity
    {
        get => _backlightIntensity;
        set => this.RaiseAndSetIfChanged(ref _backlightIntensity, value);
    }

    #endregion
    #region public methods

    /// <summary>
    /// Object-initializer syntax runs the constructor first, so the copy gets its own commands
    /// bound to itself, and the initializer then overwrites the defaults. Obsolete properties are
    /// not copied, so they keep their default values on the copy.
    /// </summary>
    public ScaleViewModel DeepClone()
    {
        return new ScaleViewModel
        {
            ScaleName = ScaleName,
            Country = Country,
            Language = Language,
            UsePounds = UsePounds,
            UseUniformity = UseUniformity,
            DateFormat = DateFormat,
            Use12HoursFormat = Use12HoursFormat,
            DisplayTurnOff = DisplayTurnOff,
            BacklightIntensity = BacklightIntensity
        };
    }

    /// <summary>
    /// Satisfies ICloneable, so the result comes back as object and callers must cast it to
    /// ScaleViewModel.
    /// </summary>
    public object Clone()
    {
        return DeepClone();
    }

    /// <summary>
    /// A null other gives false, and the same instance gives true without any field checks.
    /// Otherwise every setting must match through the IsEqual extensions, and the comparison stops
    /// at the first mismatch. Obsolete members are ignored.
    /// </summary>
    public bool IsEqualTo(ScaleViewModel other)
    {
        return other != null &&
               (ReferenceEquals(this, other) ||
                (ScaleName.IsEqual(other.ScaleName) &&
                 Country.IsEqual(other.Country) &&
                 Language.IsEqual(other.Language) &&
                 UsePounds.IsEqual(other.UsePounds) &&
                 UseUniformity.IsEqual(other.UseUniformity) &&
                 DateFormat.IsEqual(other.DateFormat) &&
                 Use12HoursFormat.IsEqual(other.Use12HoursFormat) &&
                 DisplayTurnOff.IsEqual(other.DisplayTurnOff) &&
                 BacklightIntensity.IsEqual(other.BacklightIntensity)));
    }

    #endregion
    #region obsolete

    /// <summary>
    /// None of the obsolete members is set by the constructor or by DeepClone, so they keep their
    /// type defaults unless assigned from outside.
    /// </summary>
    [Obsolete]
    public int Units {
        get;
        set;
    }

    [Obsolete]
    public ReactiveCommand<Unit, Unit> UseAutomaticGainOffCommand {
        get;
    }

    [Obsolete]
    public ReactiveCommand<Unit, Unit> UseAutomaticGainOnCommand {
        get;
    }

    [Obsolete]
    public int JumpMode
    {
        get;
        set;
    }

    [Obsolete]
    public int Backlight
    {
        get;
        set;
    }

    [Obsolete]
    public object Modbus
    {
        get;
        set;
    }

    [Obsolete]
    public object Gsm
    {
        get;
        set;
    }

    [Obsolete]
    public object Type
    {
        get;
        set;
    }
    #endregion

}
