/*
 * Collects user feedback and sends it through the diagnostics Sender: a positive or negative flag,
 * a message, contact details and a diagnostic-data switch. The flag command stores the choice and
 * then runs the detail action supplied by the caller. The send command first validates the email
 * and the content. It then shows a progress dialog for at least one second, posts the data and
 * closes the dialog. Whether the send succeeds or fails, it ends with a message box giving the
 * result. Email validation is a public static helper that needs no instance state.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Text.RegularExpressions;
using Syvilin.Bat.Drop.Core.Diagnostics;
using Syvilin.Bat.Drop.Properties;
using ReactiveUI;
using Splat;
using MahApps.Metro.Controls;
using Sender = Syvilin.Bat.Drop.Core.Diagnostics.Sender;

namespace Syvilin.Bat.Drop.ViewModels.Feedback;

public class FeedbackViewModel : BaseViewModel
{
    private bool includeDiagnosticData;
    private string message;
    private bool isPositive;
    private string email;
    private string telephone;
    /// <summary>
    /// Waited after opening the progress dialog and before sending, so the dialog stays up for at
    /// least this long plus the send time.
    /// </summary>
    private const int MinimumFeedbackProgressDelay = 1000; // ms

    public FeedbackViewModel(Action showFeedbackDetailAction)
    {
        // Diagnostic data is on by default, which lets an empty message pass CanSendFeedback until
        // the user turns it off.
        IncludeDiagnosticData = true;
        SetFeedbackFlagCommand = ReactiveCommand.Create<bool>(o =>
        {
            IsPositive = o;
            showFeedbackDetailAction?.Invoke();
        });

        SendFeedbackCommand = ReactiveCommand.CreateFromTask(SendFeedbackAsync);
        // The command parameter must be the toggle control itself; its IsOn state becomes the
        // flag.
        IncludeDiagnosticDataCommand = ReactiveCommand.Create<ToggleSwitch>(o => { IncludeDiagnosticData = o.IsOn; });
    }

    public ReactiveCommand<bool, Unit> SetFeedbackFlagCommand { get; }
    public ReactiveCommand<Unit, Unit> SendFeedbackCommand { get; }
    public ReactiveCommand<ToggleSwitch, Unit> IncludeDiagnosticDataCommand { get; }

    public bool IsPositive
    {
        get => isPositive;
        set => this.RaiseAndSetIfChanged(ref isPositive, value);
    }

    public bool IncludeDiagnosticData
    {
        get => includeDiagnosticData;
        set => this.RaiseAndSetIfChanged(ref includeDiagnosticData, value);
    }

    public string Message
    {
        get => message;
        set => this.RaiseAndSetIfChanged(ref message, value);
    }

    public string Email
    {
        get => email;
        set => this.RaiseAndSetIfChanged(ref email, value);
    }

    public string Telephone
    {
        get => telephone;
        set => this.RaiseAndSetIfChanged(ref telephone, value);
    }

    private async System.Threading.Tasks.Task SendFeedbackAsync()
    {
        // A failed check has already shown its own message box, so the method returns here without
        // the progress dialog or the final result message.
        var canSend = await CanSendFeedback().ConfigureAwait(true);
        if (!canSend)
        {
            return;
        }

        var success = false;
        this.Log().Info("Feedback starts");
        try
        {
            await ShowDialogAsync("SendProgressDialog").ConfigureAwait(true);
            await System.Threading.Tasks.Task.Delay(MinimumFeedbackProgressDelay).ConfigureAwait(true);

            // Post to server
            var sender = new Sender();
            // Any exception from sending is caught below, where the dialog is closed and success
            // stays false.
            await sender.SendDiagnosticAsync(IsPositive, Message, Email, Telephone, IncludeDiagnosticData).ConfigureAwait(false);
            
            await CloseLastDialogAsync().ConfigureAwait(true);
            success = true;
        }
        catch (Exception exception)
        {
            this.Log().Error(exception, "Send diagnostic fail.");
            await CloseLastDialogAsync().ConfigureAwait(true);
            success = false;
        }
        finally
        {
            // User's feedback to result message
            var messageBoxSetting = new MessageBoxSettings
            {
                UseCancelCommand = true,
                YesButtonText = Resources.Ok,
                ShowCancelCommand = false,
                ShowNoCommand = false
            };
            // The finally block always shows a result: the sent text on success, otherwise the
            // failure text with the contact mail from SettingsManager filled in.
            var message = success ? Resources.FeedbackSend : string.Format(Resources.FeedbackFail, Drop.Settings.SettingsManager.ContactMail);

            await DropMessageBox.ShowAsync(message, string.Empty, messageBoxSetting).ConfigureAwait(false);
            this.Log().Info("Feedback end");
        }
    }

    /// <summary>
    /// Checks the email first and the content second, showing a message box and returning false at
    /// the first rule that fails.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> CanSendFeedback()
    {
        var messageBoxSetting = new MessageBoxSettings
        {
            UseCancelCommand = true,
            YesButtonText = Resources.Ok,
            ShowCancelCommand = false,
            ShowNoCommand = false
        };
            
        // An email is required, because IsValidEmail rejects null, empty or whitespace input.
        if (!IsValidEmail(Email))
        {
            this.Log().Debug($"Cannot send feedback, invalid email: '{Email}'");
            await DropMessageBox.ShowAsync(Resources.CannotSendFeedback, Resources.InvalidEmail, messageBoxSetting).ConfigureAwait(true);
            return false;
        }

        var isEmpty = string.IsNullOrWhiteSpace(Message);
        // A blank message passes only when diagnostic data is included; for example, an empty
        // Message with the switch off is rejected, but with it on the feedback is sent.
        if (isEmpty && !IncludeDiagnosticData)
        {
            this.Log().Debug($"Cannot send feedback, message is empty: {isEmpty}; include diag data: {IncludeDiagnosticData}");
            await DropMessageBox.ShowAsync(Resources.CannotSendFeedback, Resources.CannotSendFeedbackDescription, messageBoxSetting).ConfigureAwait(true);
            return false;
        }

        return true;
    }

    public static bool IsValidEmail(string mail)
    {
        string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            var idn = new IdnMapping();
            // Group 2 is everything after the first @. GetAscii throws ArgumentException for a
            // name it cannot map, and the caller turns that into false.
            var domainName = idn.GetAscii(match.Groups[2].Value);
            return match.Groups[1].Value + domainName;
        }

        if (string.IsNullOrWhiteSpace(mail))
        {
            return false;
        }

        try
        {
            // Normalize the domain
            mail = Regex.Replace(mail, @"(@)(.+)$", DomainMapper,
                RegexOptions.None, TimeSpan.FromMilliseconds(200));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
        catch (ArgumentException)
        {
            return false;
        }

        try
        {
            return Regex.IsMatch(mail,
                @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }
}
