/*
 * View model for a dialog that asks for a name. OK is enabled only for a non-blank name that is
 * not already in ExistingNames, and stays disabled until ExistingNames is set. Both commands raise
 * NameSet. Cancel clears EnteredName first, so an empty name tells the listener the dialog was
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using ReactiveUI;

namespace Syvilin.Bat.Drop.ViewModels.Helpers;

public class EnterNameDialogViewModel : ReactiveObject
{
    private string enteredName;
    private string title;
    private int maxLenght;
    private HashSet<string> existingNames;

    public EnterNameDialogViewModel()
    {
        // Re-evaluated whenever either value changes; Contains uses the set's own comparer, so
        // case handling depends on how the caller built ExistingNames.
        IObservable<bool> enableOk = this.WhenAnyValue(x => x.EnteredName, x => x.ExistingNames,
            (name, names) => !string.IsNullOrWhiteSpace(name) && names is not null && !names.Contains(name));

        OkCommand = ReactiveCommand.Create(() => SetResult(false), enableOk);
        CancelCommand = ReactiveCommand.Create(() => SetResult(true));
    }

    /// <summary>
    /// Stored and change-notified only; nothing in this class checks EnteredName against it.
    /// </summary>
    public int MaxLenght
    {
        get => maxLenght;
        set => this.RaiseAndSetIfChanged(ref maxLenght, value);
    }

    public event EventHandler? NameSet;

    public string EnteredName
    {
        get => enteredName;
        set => this.RaiseAndSetIfChanged(ref enteredName, value);
    }

    public string Title
    {
        get => title;
        set => this.RaiseAndSetIfChanged(ref title, value);
    }

    public HashSet<string> ExistingNames
    {
        get => existingNames;
        set => this.RaiseAndSetIfChanged(ref existingNames, value);
    }

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> OkCommand { get; }

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CancelCommand { get; }

    private void SetResult(bool cancelOperation)
    {
        if (cancelOperation)
        {
            EnteredName = string.Empty;
        }

        NameSet?.Invoke(this, EventArgs.Empty);
    }
}
