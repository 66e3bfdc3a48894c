/*
 * Holds the GSM/LTE settings of the template: the SMS and data switches, the sending frequency and
 * time, a list of telephone numbers, the APN, the server address and the token. New numbers are
 * typed into NewNumber and passed to AddPhoneNumberCommand, which validates them. A failure is
 * reported through INotifyDataErrorInfo: HasErrors is set, ErrorsChanged is raised for NewNumber,
 * and GetErrors then supplies one localized message. DeepClone and IsEqualTo support taking a
 * snapshot and comparing it later, and the number list takes part in both.
 */
namespace Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;

using Drop.Extensions;
using Drop.Models;
using Drop.Repository.Models.Enums;
using Drop.ViewModels.Helpers;

using MahApps.Metro.Controls;

using ReactiveUI;
using Properties;


[Serializable]
public class GsmLteViewModel : ReactiveObject, INotifyDataErrorInfo, IChangable<GsmLteViewModel>, ICloneable
{
  /// <summary>
  /// Both limits are checked against the text with spaces removed, and the leading '+' counts as
  /// one character. Because the lower check is a strict greater-than, the shortest accepted entry
  /// is four characters.
  /// </summary>
  private const int MinPhoneNumberDigits = 3;
  private const int MaxPhoneNumberDigits = 17;

  #region Constructors

  public GsmLteViewModel()
  {
    SmsEnable = false;
    SendingFrequency = SendingFrequency.Day;
    SendingTimeHour = 0;
    SendingTimeMinute = 0;
    TelephoneNumbers = [];
    DataEnable = false;
    Apn = string.Empty;
    ServerAddress = string.Empty;
    Token = string.Empty;

    EnableLteCommand = ReactiveCommand.Create<ToggleSwitch>(o => DataEnable = o.IsOn);
    EnableGsmCommand = ReactiveCommand.Create<ToggleSwitch>(o => SmsEnable = o.IsOn);

    // Blank input is ignored. Remove deletes only the first matching entry. The extra
    // PropertyChanged also refreshes bindings that watch the TelephoneNumbers property itself, not
    // just its CollectionChanged events.
    DeletePhoneNumberCommand = ReactiveCommand.Create<string>(o =>
    {
      if (string.IsNullOrWhiteSpace(o))
      {
        return;
      }

      _ = TelephoneNumbers.Remove(o);
      this.RaisePropertyChanged(nameof(TelephoneNumbers));
    });

    // On success the number is appended, the error flag is cleared and the input box is emptied.
    // Duplicates are not rejected, so the same number can be listed twice.
    AddPhoneNumberCommand = ReactiveCommand.Create<string>(o =>
    {
      if (IsPhoneNumberValid(o))
      {
        TelephoneNumbers.Add(o);
        HasErrors = false;
        NewNumber = string.Empty;
      }
      else
      {
        // NewNumber is left unchanged so the user can correct it. Raising ErrorsChanged makes the
        // view call GetErrors for that property.
        HasErrors = true;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NewNumber)));
      }
    });
  }

  #endregion

  #region Properties

  public ReactiveCommand<ToggleSwitch, Unit> EnableLteCommand { get; }
  public ReactiveCommand<ToggleSwitch, Unit> EnableGsmCommand { get; }
  public ReactiveCommand<string, Unit> DeletePhoneNumberCommand { get; }
  public ReactiveCommand<string, Unit> AddPhoneNumberCommand { get; }

  private bool smsEnable;
  public bool SmsEnable
  {
    get => smsEnable; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref smsEnable, value);
  }
  private SendingFrequency sendingFrequency;
  public SendingFrequency SendingFrequency
  {
    get => sendingFrequency; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref sendingFrequency, value);
  }
  private int sendingTimeHour;

  public int SendingTimeHour
  {
    get => sendingTimeHour; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref sendingTimeHour, value);
  }
  private int sendingTimeMinute;

  public int SendingTimeMinute
  {
    get => sendingTimeMinute; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref sendingTimeMinute, value);
  }
  private ObservableCollection<string> telephoneNumbers;

  public ObservableCollection<string> TelephoneNumbers
  {
    get => telephoneNumbers; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref telephoneNumbers, value);
  }
  private bool dataEnable;
  public bool DataEnable
  {
    get => dataEnable; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref dataEnable, value);
  }
  private string apn;
  public string Apn
  {
    get => apn; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref apn, value);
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
  private string newNumber;
  public string NewNumber
  {
    get => newNumber; set => ReactiveUI.IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref newNumber, value);
  }

  #endregion

  #region Methods

  /// <summary>
  /// Satisfies ICloneable by returning the deep copy, typed as object.
  /// </summary>
  public object Clone() => DeepClone();

  /// <summary>
  /// TelephoneNumbers is compared as a sequence, so the same numbers in a different order count as
  /// a change. NewNumber and HasErrors are not compared.
  /// </summary>
  public bool IsEqualTo(GsmLteViewModel other) =>
    other != null &&
    (ReferenceEquals(this, other) ||
     (SmsEnable.IsEqual(other.SmsEnable) &&
      SendingFrequency.IsEqual(other.SendingFrequency) &&
      SendingTimeHour.IsEqual(other.SendingTimeHour) &&
      SendingTimeMinute.IsEqual(other.SendingTimeMinute) &&
      TelephoneNumbers.IsSequenceEqual(other.TelephoneNumbers) &&
      DataEnable.IsEqual(other.DataEnable) &&
      Apn.IsEqual(other.Apn) &&
      ServerAddress.IsEqual(other.ServerAddress) &&
      Token.IsEqual(other.Token)));

  /// <summary>
  /// Builds a fresh collection for the numbers, so adding or removing numbers on the clone leaves
  /// the original list untouched. NewNumber and the error state are not copied.
  /// </summary>
  public GsmLteViewModel DeepClone() =>
    new ()
    {
      SmsEnable = SmsEnable,
      SendingFrequency = SendingFrequency,
      SendingTimeHour = SendingTimeHour,
      SendingTimeMinute = SendingTimeMinute,
      TelephoneNumbers = new ObservableCollection<string>(
        TelephoneNumbers.Select(s => s)),
      DataEnable = DataEnable,
      Apn = Apn,
      ServerAddress = ServerAddress,
      Token = Token
    };


  /// <summary>
  /// Only AddPhoneNumberCommand sets this flag, and GetErrors reads it.
  /// </summary>
  public bool HasErrors { get; set; }

  public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;


  /// <summary>
  /// The text must start with '+' and contain only digits and spaces. For example, "+1 234" matches
  /// and becomes "+1234", length 5, so it is valid. "+12" has length 3, so it fails, and "1234"
  /// fails the pattern because it has no '+'.
  /// </summary>
  private static bool IsPhoneNumberValid(string number)
  {
    string noSpace = number?.Replace(" ", "") ?? string.Empty;

    var valid = !string.IsNullOrWhiteSpace(number) && Regex.IsMatch(number, @"^\+[0-9 ]+$") && noSpace.Length > MinPhoneNumberDigits && noSpace.Length <= MaxPhoneNumberDigits;

    return valid;
  }

  /// <summary>
  /// Returns the message only for NewNumber, and only while HasErrors is set. It returns null for
  /// any other property, including the empty name used for whole-object errors.
  /// </summary>
  public IEnumerable GetErrors(string propertyName)
  {
    if (!string.IsNullOrEmpty(propertyName) && HasErrors)
      if (propertyName == nameof(NewNumber))
      {
        return new List<string>() { Resources.ValidationErrorPhoneNumber };
      }

    return null;
  }
  #endregion
}
