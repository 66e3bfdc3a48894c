/*
 * Code-behind for the statistics export dialog. Its only behaviour is closing on Escape by hiding
 * the main window's last shown dialog.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Splat;

namespace Syvilin.Bat.Drop.Views.Home;

public partial class ExportStatisticsDialog : CustomDialog
{
    public ExportStatisticsDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.ExportStatisticsDialog_KeyUp;
    }

    private async void ExportStatisticsDialog_KeyUp(object sender, KeyEventArgs e)
    {
        // Other keys pass through untouched, so normal input inside the dialog keeps working.
        if (e.Key == Key.Escape)
        {
            var window = Locator.Current.GetService<MainWindow>();
            await window.HideLastDialogAsync().ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
