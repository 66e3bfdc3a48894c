/*
 * Code-behind for a message box dialog that maps the Escape key to its view model's cancel
 * command.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows.Input;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Views.Helpers;

public partial class MessageBoxDialog : CustomDialog
{
    public MessageBoxDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.MessageBoxDialog_KeyUp;
    }

    private void MessageBoxDialog_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Escape does nothing unless the DataContext is a MessageBoxDialogViewModel that opts
            // in through UseCancelCommand.
            if (this.DataContext is MessageBoxDialogViewModel viewModel && viewModel.UseCancelCommand)
            {
                viewModel.CancelCommand.Execute().Subscribe();
            }
        }
    }
}
