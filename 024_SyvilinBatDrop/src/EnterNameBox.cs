/*
 * Asks the user for a name and returns it. The dialog view model gets the title, the starting
 * name, the names already in use and the maximum length. The calling thread then blocks until
 * NameSet is raised, and the dialog is closed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Splat;
using Syvilin.Bat.Drop.ViewModels;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop;

public static class EnterNameBox
{
    public static async Task<string> ShowAsync(string messageText, int maxLenght, string originalName, HashSet<string> existingNames)
    {
        using var waitHandler = new AutoResetEvent(false);

        var viewModel = Locator.Current.GetService<EnterNameDialogViewModel>()!;
        viewModel.Title = messageText;
        viewModel.EnteredName = originalName;
        viewModel.ExistingNames = existingNames;
        viewModel.MaxLenght = maxLenght;
        viewModel.NameSet += OnNameSet;

        await BaseViewModel.ShowDialogAsync("WriteNameDialog").ConfigureAwait(false);
        waitHandler.WaitOne();

        viewModel.NameSet -= OnNameSet;

        await BaseViewModel.CloseLastDialogAsync().ConfigureAwait(false);

        // Starts as originalName, and the dialog leaves its final text in this property.
        return viewModel.EnteredName;

        void OnNameSet(object sender, EventArgs e)
        {
            waitHandler.Set();
        }
    }
}
