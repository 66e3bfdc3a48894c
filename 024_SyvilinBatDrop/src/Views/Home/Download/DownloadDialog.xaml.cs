/*
 * Code-behind for the download dialog, where Escape both cancels the running download and closes
 * the dialog.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syvilin.Bat.Drop.ViewModels.Home.Download;

namespace Syvilin.Bat.Drop.Views.Home.Download;

public partial class DownloadDialog : CustomDialog
{
    public DownloadDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.DownloadDialog_KeyUp;
    }

    private async void DownloadDialog_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Keys are ignored unless the DataContext is a DownloadViewModel. Closing the dialog
            // is not chained to the cancel command finishing.
            if (this.DataContext is DownloadViewModel viewModel)
            {
                viewModel.CancelDownloadCommand.Execute().Subscribe();
                await ViewModels.BaseViewModel.CloseLastDialogAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
        }
    }
}
