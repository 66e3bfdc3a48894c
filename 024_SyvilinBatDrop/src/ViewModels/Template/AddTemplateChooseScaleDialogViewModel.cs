/*
 * Offers a choice between the two template kinds: each command opens either the Bat2 template
 * dialog or the Bat2 Connect template dialog by its string key, and the chooser keeps no state of
 * its own.
 */
using System.Reactive;
using ReactiveUI;

namespace Syvilin.Bat.Drop.ViewModels.Template;

public class AddTemplateChooseScaleDialogViewModel : BaseViewModel
{
    public AddTemplateChooseScaleDialogViewModel()
    {
        AddBat2TemplateCommand = ReactiveCommand.CreateFromTask(
            async () =>
            {
                await ShowDialogAsync("AddTemplateDialog").ConfigureAwait(false);
            });

        AddBat2ConnectTemplateCommand = ReactiveCommand.CreateFromTask(
            async () =>
            {
                await ShowDialogAsync("AddTemplateBat2ConnectDialog").ConfigureAwait(false);
            });
    }

    public ReactiveCommand<Unit, Unit> AddBat2TemplateCommand { get; }

    public ReactiveCommand<Unit, Unit> AddBat2ConnectTemplateCommand { get; }
}
