/*
 * View model for a hardware type picker built on Bat2TypeViewModel. Both commands raise
 * TypeSelected. Cancel first resets SelectedType to NoModule, so a listener reads SelectedType to
 * learn the outcome, and NoModule means nothing was chosen.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Syvilin.Bat.Drop.ViewModels.Template;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Bat2;

public class SelectHwTypeDialogViewModel : Bat2TypeViewModel
{
    public SelectHwTypeDialogViewModel()
    {
        SelectTypeCommand = ReactiveCommand.Create(() => SetType(false));
        CancelCommand = ReactiveCommand.Create(() => SetType(true));
    }

    public event EventHandler? TypeSelected;

    public ReactiveCommand<Unit, Unit> SelectTypeCommand { get; }

    public ReactiveCommand<Unit, Unit> CancelCommand { get; }

    private void SetType(bool cancelOperation)
    {
        if (cancelOperation)
        {
            SelectedType = NoModule;
        }

        TypeSelected?.Invoke(this, new EventArgs());
    }
}
