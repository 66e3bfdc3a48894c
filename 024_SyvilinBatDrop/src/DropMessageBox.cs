/*
 * Shows the shared message-box dialog and returns the result the user picked. ShowAsync copies the
 * settings onto the dialog view model, opens the dialog and blocks the calling thread on an
 * AutoResetEvent until the view model raises ResultSet. It then unsubscribes, closes the last
 * dialog and returns Result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Splat;
using Syvilin.Bat.Drop.ViewModels;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop;

public static class DropMessageBox
{
    public static async Task<MessageBoxResult> ShowAsync(string title, string text, MessageBoxSettings? settings = default)
    {
        using var waitHandler = new AutoResetEvent(false);

        // A null argument falls back to the defaults of MessageBoxSettings.
        settings ??= new MessageBoxSettings();
        var viewModel = Locator.Current.GetService<MessageBoxDialogViewModel>()!;
        viewModel.Title = title;
        viewModel.Text = text;
        viewModel.UseCancelCommand = settings.UseCancelCommand;
        viewModel.ShowCancelButton = settings.ShowCancelCommand;
        // ShowNoCommand sets UseNoCommand on the view model.
        viewModel.UseNoCommand = settings.ShowNoCommand;
        viewModel.YesButtonText = settings.YesButtonText;
        viewModel.NoButtonText = settings.NoButtonText;
        viewModel.CancelButtonText = settings.CancelButtonText;
        viewModel.ContentWidth = settings.ContentWidth;
        viewModel.IsNoButtonEnabled = settings.IsNoButtonEnabled;

        viewModel.ResultSet += OnResultSet;

        await BaseViewModel.ShowDialogAsync("MessageBoxDialog").ConfigureAwait(false);
        waitHandler.WaitOne();

        // The handler is unsubscribed before the using block disposes waitHandler, so a later
        // ResultSet cannot call Set on a disposed event.
        viewModel.ResultSet -= OnResultSet;

        await BaseViewModel.CloseLastDialogAsync().ConfigureAwait(false);

        return viewModel.Result;

        void OnResultSet(object sender, EventArgs e)
        {
            waitHandler.Set();
        }
    }
}
