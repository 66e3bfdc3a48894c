/*
 * Holds the state of a message box: title, text, button labels and flags for which buttons to use
 * or show. Each of the three commands records its MessageBoxResult and then raises ResultSet, so a
 * listener reads Result to learn which button was pressed. The flags and texts only describe the
 * view; none of them enables or disables a command here.
 */
using System;
using System.Reactive;
using ReactiveUI;

namespace Syvilin.Bat.Drop.ViewModels.Helpers;

public class MessageBoxDialogViewModel : ReactiveObject
{
    private string title;
    private string text;
    private bool useNoCommand;
    private bool useCancelCommand;
    private bool showCancelButton;
    /// <summary>
    /// Holds the enum's default value until one of the commands runs.
    /// </summary>
    private MessageBoxResult result;
    private string yesButtonText;
    private string noButtonText;
    private string cancelButtonText;
    private bool isNoButtonEnabled;
    /// <summary>
    /// Only stored and change-notified here, for the view to use when laying out the content.
    /// </summary>
    private double contentWidth;

    public MessageBoxDialogViewModel()
    {
        YesCommand = ReactiveCommand.Create(() => SetResult(MessageBoxResult.Yes));
        NoCommand = ReactiveCommand.Create(() => SetResult(MessageBoxResult.No));
        CancelCommand = ReactiveCommand.Create(() => SetResult(MessageBoxResult.Cancel));
    }

    public event EventHandler? ResultSet;

    public string Title
    {
        get => title;
        set => this.RaiseAndSetIfChanged(ref title, value);
    }

    public string Text
    {
        get => text;
        set => this.RaiseAndSetIfChanged(ref text, value);
    }

    public string? YesButtonText
    {
        get => yesButtonText;
        set => this.RaiseAndSetIfChanged(ref yesButtonText, value);
    }

    public string? NoButtonText
    {
        get => noButtonText;
        set => this.RaiseAndSetIfChanged(ref noButtonText, value);
    }

    public string? CancelButtonText
    {
        get => cancelButtonText;
        set => this.RaiseAndSetIfChanged(ref cancelButtonText, value);
    }

    public bool IsNoButtonEnabled
    {
        get => isNoButtonEnabled;
        set => this.RaiseAndSetIfChanged(ref isNoButtonEnabled, value);
    }

    /// <summary>
    /// These flags do not gate the commands; NoCommand and CancelCommand can still run whatever
    /// their values.
    /// </summary>
    public bool UseNoCommand
    {
        get => useNoCommand;
        set => this.RaiseAndSetIfChanged(ref useNoCommand, value);
    }

    public bool UseCancelCommand
    {
        get => useCancelCommand;
        set => this.RaiseAndSetIfChanged(ref useCancelCommand, value);
    }

    public bool ShowCancelButton
    {
        get => showCancelButton;
        set => this.RaiseAndSetIfChanged(ref showCancelButton, value);
    }

    public MessageBoxResult Result
    {
        get => result;
        set => this.RaiseAndSetIfChanged(ref result, value);
    }

    public double ContentWidth
    {
        get => contentWidth;
        set => this.RaiseAndSetIfChanged(ref contentWidth, value);
    }

    public ReactiveCommand<Unit, Unit> YesCommand { get; }

    public ReactiveCommand<Unit, Unit> NoCommand { get; }

    public ReactiveCommand<Unit, Unit> CancelCommand { get; }

    /// <summary>
    /// Result is assigned before the event is raised, so a ResultSet handler already sees the
    /// chosen value.
    /// </summary>
    private void SetResult(MessageBoxResult flag)
    {
        Result = flag;
        ResultSet?.Invoke(this, new EventArgs());
    }
}
