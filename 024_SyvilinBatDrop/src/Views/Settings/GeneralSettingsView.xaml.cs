/*
 * Code-behind for the general settings view, whose button opens the About dialog through the main
 * window.
 */
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Splat;

namespace Syvilin.Bat.Drop.Views.Settings;

public partial class GeneralSettingsView : UserControl
{
    public GeneralSettingsView()
    {
        this.InitializeComponent();
    }

    private async void Button_Click(object sender, RoutedEventArgs e)
    {
        var mainWindow = Locator.Current.GetService<MainWindow>();

        // The dialog is requested by the name AboutDialog rather than by an instance.
        await mainWindow.ShowDialogAsync("AboutDialog").ConfigureAwait(continueOnCapturedContext: true);
    }
}
