/*
 * Code-behind for the scale update dialog, which closes when Escape is pressed.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Splat;

namespace Syvilin.Bat.Drop.Views.Home.Download;

public partial class UpdateScaleDialog : CustomDialog
{
    public UpdateScaleDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.UpdateScaleDialog_KeyUp;
    }

    private async void UpdateScaleDialog_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            var window = Locator.Current.GetService<MainWindow>();
            // No code runs after the hide completes, so the continuation has nothing left to touch
            // on the UI thread.
            await window.HideLastDialogAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
