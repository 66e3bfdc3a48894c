/*
 * Asks the user to pick a hardware type for the given firmware version and returns it. The view
 * model gets a new configuration and the firmware, and the calling thread blocks until
 * TypeSelected is raised. Then the dialog closes and the chosen type is read from the
 * configuration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bat2.Module.Model.Enums;
using Splat;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2;

namespace Syvilin.Bat.Drop;

public static class SelectHwTypeMessageBox
{
    public static async Task<HardwareVersion> ShowAsync(ConfigVersion version)
    {
        using var waitHandler = new AutoResetEvent(false);

        var viewModel = Locator.Current.GetService<SelectHwTypeDialogViewModel>()!;
        // A new configuration on each call, so a type picked earlier is not returned again.
        viewModel.Configuration = new Bat2ConfigurationViewModel();
        viewModel.SelectedFirmware = version;
        viewModel.TypeSelected += OnTypeSelected;

        await BaseViewModel.ShowDialogAsync("SelectHwTypeDialog").ConfigureAwait(false);
        waitHandler.WaitOne();

        viewModel.TypeSelected -= OnTypeSelected;

        await BaseViewModel.CloseLastDialogAsync().ConfigureAwait(false);

        // Read after the wait, so the value is the type the dialog stored in the configuration.
        return viewModel.Configuration.Type;

        void OnTypeSelected(object sender, EventArgs e)
        {
            waitHandler.Set();
        }
    }
}
