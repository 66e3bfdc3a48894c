/*
 * Holds the GSM messaging settings and a phone number list whose five-entry limit is exposed
 * through CanAddPhoneNumber. Adding a number validates it and reports failure through
 * INotifyDataErrorInfo against NewNumber, and every list change refreshes CanAddPhoneNumber. A
 * chosen SendingFrequency is turned at once into the Period1, Day1 and Period2 values. IsEqualTo
 * compares those derived values rather than the frequency itself.
 */
using MahApps.Metro.Controls;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Properties;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

public class GsmViewModel : ReactiveObject, INotifyDataErrorInfo, IChangable<GsmViewModel>
{
    public GsmViewModel()
    {
        DeletePhoneNumberCommand = ReactiveCommand.Create<string>(
            o =>
            {
                // Blank or null input is ignored. Remove drops the first matching entry, and the
                // explicit raise tells bindings on the Numbers property itself to refresh, since
                // the collection instance does not change.
                if (string.IsNullOrWhiteSpace(o))
                {
                    return;
                }

                Numbers.Remove(o);
                this.RaisePropertyChanged(nameof(Numbers));
            }
        );
        AddPhoneNumberCommand = ReactiveCommand.Create<string>(
            o =>
            {
                // On success the error flag is cleared and the input box emptied. On failure,
                // ErrorsChanged prompts the view to call GetErrors for NewNumber. The five-number
                // limit is exposed through CanAddPhoneNumber rather than checked here.
                if (IsPhoneNumberValid(o))
                {
                    Numbers.Add(o);
                    HasErrors = false;
                    NewNumber = string.Empty;
                }
                else
                {
                    HasErrors = true;
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NewNumber)));
                }
            }
        );
        UseGsmCommunicationCommand = ReactiveCommand.Create<ToggleSwitch>(o => UseGsmCommunication = o.IsOn);
        SendDataPeriodicallyCommand = ReactiveCommand.Create<ToggleSwitch>(o => SendDataPeriodically = o.IsOn);
        SendOnRequestCommand = ReactiveCommand.Create<ToggleSwitch>(o => SendOnRequest = o.IsOn);
        CheckNumbersCommand = ReactiveCommand.Create<ToggleSwitch>(o => CheckNumbers = o.IsOn);
        // WhenAnyValue emits the current value on subscription, so the period fields are derived
        // once at construction even if assigning EveryDay below raises no change. After that,
        // every SendingFrequency change recomputes them.
        this.WhenAnyValue(x => x.SendingFrequency).Do(SetSendingFrequency).Subscribe();
        SendingFrequency = SendingFrequency.EveryDay;
        // CanAddPhoneNumber is computed, so each add or remove must announce it for bindings to
        // re-evaluate.
        Numbers.CollectionChanged += (_, _) => this.RaisePropertyChanged(nameof(CanAddPhoneNumber));
    }

    private string newNumber;

    private bool useGsmCommunication;

    private bool sendDataPeriodically;

    private ushort timeOfSendingHours;

    private ushort timeOfSendingMinutes;

    private byte period1;

    private ushort day1;

    private byte period2;

    private bool sendOnRequest;

    private SendingFrequency sendingFrequency;

    private bool checkNumbers;

    public ObservableCollection<string> Numbers { get; } = new();

    public bool UseGsmCommunication
    {
        get => useGsmCommunication;
        set => this.RaiseAndSetIfChanged(ref useGsmCommunication, value);
    }

    public bool SendDataPeriodically
    {
        get => sendDataPeriodically;
        set => this.RaiseAndSetIfChanged(ref sendDataPeriodically, value);
    }

    public ushort TimeOfSendingHours
    {
        get => timeOfSendingHours;
        set => this.RaiseAndSetIfChanged(ref timeOfSendingHours, value);
    }

    public ushort TimeOfSendingMinutes
    {
        get => timeOfSendingMinutes;
        set => this.RaiseAndSetIfChanged(ref timeOfSendingMinutes, value);
    }

    public byte Period1
    {
        get => period1;
        set => this.RaiseAndSetIfChanged(ref period1, value);
    }

    public ushort Day1
    {
        get => day1;
        set => this.RaiseAndSetIfChanged(ref day1, value);
    }

    public byte Period2
    {
        get => period2;
        set => this.RaiseAndSetIfChanged(ref period2, value);
    }

    public bool SendOnRequest
    {
        get => sendOnRequest;
        set => this.RaiseAndSetIfChanged(ref sendOnRequest, value);
    }

    public SendingFrequency SendingFrequency
    {
        get => sendingFrequency;
        set => this.RaiseAndSetIfChanged(ref sendingFrequency, value);
    }

    public bool CheckNumbers
    {
        get => checkNumbers;
        set => this.RaiseAndSetIfChanged(ref checkNumbers, value);
    }

    public string NewNumber
    {
        get => newNumber;
        set => this.RaiseAndSetIfChanged(ref newNumber, value);
    }

    public bool CanAddPhoneNumber => Numbers.Count < MaximumPhoneNumbers;

    private const int MaximumPhoneNumbers = 5;

    const int MinimumlPhoneNumberLength = 3;

    public ReactiveCommand<string, Unit> DeletePhoneNumberCommand { get; }

    public ReactiveCommand<string, Unit> AddPhoneNumberCommand { get; }

    public ReactiveCommand<ToggleSwitch, Unit> UseGsmCommunicationCommand { get; }

    public ReactiveCommand<ToggleSwitch, Unit> SendDataPeriodicallyCommand { get; }

    public ReactiveCommand<ToggleSwitch, Unit> SendOnRequestCommand { get; }

    public ReactiveCommand<ToggleSwitch, Unit> CheckNumbersCommand { get; }

    private void SetSendingFrequency(SendingFrequency frequency)
    {
        // Relies on enum order: values up to OnceAWeek are plain repeat periods, and later values
        // mean weekly, then daily. Example: EveryThirdDay gives Period1 3, Day1 999, Period2 1;
        // OnceAWeekFor21DaysThenEveryDay gives Period1 7, Day1 21, Period2 1; any other value
        // after OnceAWeek gives Day1 42.
        if (frequency <= SendingFrequency.OnceAWeek)
        {
            Period1 = frequency switch
            {
                SendingFrequency.EveryDay => 1,
                SendingFrequency.EverySecondDay => 2,
                SendingFrequency.EveryThirdDay => 3,
                _ => 7
            };
            Day1 = 999;
        }
        else
        {
            Period1 = 7;
            Day1 = frequency switch
            {
                SendingFrequency.OnceAWeekFor14DaysThenEveryDay => 14,
                SendingFrequency.OnceAWeekFor21DaysThenEveryDay => 21,
                _ => 42
            };
        }

        Period2 = 1;
    }

    #region INotifyDataErrorInfo

    /// <summary>
    /// A plain auto-property: setting it raises neither PropertyChanged nor ErrorsChanged, which
    /// the add command raises itself on failure.
    /// </summary>
    public bool HasErrors { get; set; }

    public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;
    private static bool IsPhoneNumberValid(string number)
    {
        // A valid number is non-blank, starts with '+' and is longer than three characters, so
        // '+123' passes while '+12' and '0123' fail.
        return !string.IsNullOrWhiteSpace(number) && number.StartsWith("+", System.StringComparison.OrdinalIgnoreCase) && number.Length > MinimumlPhoneNumberLength;
    }

    public IEnumerable GetErrors(string propertyName)
    {
        // Errors are reported only for NewNumber while HasErrors is set. A null or empty name, as
        // used for entity-level errors, and every other property get null.
        return string.IsNullOrEmpty(propertyName) || !HasErrors || propertyName != nameof(NewNumber)
            ? null
            : new List<string>
            {
                    Resources.ValidationErrorPhoneNumber
            };
    }

    #endregion

    public bool IsEqualTo(GsmViewModel other)
    {
        // The same instance is equal at once. Otherwise every setting plus Numbers in order must
        // match. SendingFrequency and NewNumber are not compared, but the period values derived
        // from the frequency are.
        return other is not null && (
                ReferenceEquals(this, other) || UseGsmCommunication.IsEqual(other.UseGsmCommunication) && SendDataPeriodically.IsEqual(other.SendDataPeriodically) &&
                TimeOfSendingHours.IsEqual(other.TimeOfSendingHours) && TimeOfSendingMinutes.IsEqual(other.TimeOfSendingMinutes) && Period1.IsEqual(other.Period1) &&
                Day1.IsEqual(other.Day1) && Period2.IsEqual(other.Period2) && SendOnRequest.IsEqual(other.SendOnRequest) && CheckNumbers.IsEqual(other.CheckNumbers) &&
                Numbers.IsSequenceEqual(other.Numbers)
            )
            ;
    }
}
