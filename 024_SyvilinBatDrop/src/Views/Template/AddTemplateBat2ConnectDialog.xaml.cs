/*
 * Code-behind for a template dialog. When it loads with its expected view model, it puts keyboard
 * focus on the name box. Releasing Escape hides whatever dialog the main window recorded last.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;
using System.Windows.Input;
using Splat;
using Syvilin.Bat.Drop.ViewModels.Template;

namespace Syvilin.Bat.Drop.Views.Template;

/// <summary>
/// Interaction logic for AddTemplateBat2ConnectDialog.xaml
/// </summary>
public partial class AddTemplateBat2ConnectDialog : CustomDialog
{
    public AddTemplateBat2ConnectDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.AddTemplateBat2ConnectDialog_KeyUp;
        this.Loaded += this.AddTemplateBat2ConnectDialog_Loaded;
    }

    private void AddTemplateBat2ConnectDialog_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // Focus is set only when the data context is the expected view model.
        if (this.DataContext is not AddTemplateBat2ConnectDialogViewModel)
        {
            return;
        }

        FocusManager.SetFocusedElement(this, this.nameTextBox);
    }

    // ReSharper disable once AsyncVoidMethod
    private async void AddTemplateBat2ConnectDialog_KeyUp(object sender, KeyEventArgs e)
    {
        // Reacts only when Escape is released; every other key is ignored.
        if (e.Key != Key.Escape)
        {
            return;
        }

        // The main window comes from the locator, and HideLastDialogAsync closes the most recently
        // shown dialog, not necessarily this one.
        var window = Locator.Current.GetService<MainWindow>()!;
        await window.HideLastDialogAsync().ConfigureAwait(false);
    }
}
