/*
 * Code-behind for a dialog that closes when Escape is released or its button is clicked. Both
 * paths go through CloseDialogAsync, which hides the main window's last shown dialog.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Splat;

namespace Syvilin.Bat.Drop.Views.Template;

/// <summary>
/// Interaction logic for AddTemplateChooseScaleDialog.xaml
/// </summary>
public partial class AddTemplateChooseScaleDialog : CustomDialog
{
    public AddTemplateChooseScaleDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.AddTemplateChooseScaleDialog_KeyUp;
    }

    // ReSharper disable once AsyncVoidMethod
    private async void AddTemplateChooseScaleDialog_KeyUp(object sender, KeyEventArgs keyEventArgs)
    {
        // Only Escape closes the dialog on key up.
        if (keyEventArgs.Key == Key.Escape)
        {
            await CloseDialogAsync();
        }
    }

    // ReSharper disable once AsyncVoidMethod
    private async void Button_Click(object sender, RoutedEventArgs e)
    {
        await CloseDialogAsync();
    }

    /// <summary>
    /// Static because it uses only the main window taken from the locator; it hides whichever
    /// dialog that window recorded last.
    /// </summary>
    private static async Task CloseDialogAsync()
    {
        var window = Locator.Current.GetService<MainWindow>()!;
        await window.HideLastDialogAsync().ConfigureAwait(false);
    }
}
