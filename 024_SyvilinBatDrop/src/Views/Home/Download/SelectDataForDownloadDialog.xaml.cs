/*
 * Code-behind for the dialog that chooses which data to download. On Escape it hides the last
 * dialog shown on the main window, which it gets through Splat.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Splat;

namespace Syvilin.Bat.Drop.Views.Home.Download;

public partial class SelectDataForDownloadDialog : CustomDialog
{
    public SelectDataForDownloadDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.CreateScaleDialog_KeyUp;
    }

    private async void CreateScaleDialog_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // The window is looked up each time the key is pressed, not cached.
            var window = Locator.Current.GetService<MainWindow>();
            await window.HideLastDialogAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
