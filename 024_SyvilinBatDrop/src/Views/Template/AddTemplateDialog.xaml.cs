/*
 * Code-behind for the add-template dialog. On load it clears the view model's settings and focuses
 * the name box. Releasing Escape hides the main window's last dialog.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Splat;
using Syvilin.Bat.Drop.ViewModels.Template;

namespace Syvilin.Bat.Drop.Views.Template;

/// <summary>
/// Interaction logic for AddTemplateDialog.xaml
/// </summary>
public partial class AddTemplateDialog : CustomDialog
{
    public AddTemplateDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.AddTemplateDialog_KeyUp;
        this.Loaded += this.AddTemplateDialog_Loaded;
    }

    private void AddTemplateDialog_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // Without the expected view model, nothing is cleared or focused.
        if (this.DataContext is not AddTemplateDialogViewModel vm)
        {
            return;
        }

        // The settings are cleared on each load, so a reopened dialog starts empty instead of
        // showing the last entry.
        vm.ClearSettings();

        FocusManager.SetFocusedElement(this, this.nameTextBox);
    }

    // ReSharper disable once AsyncVoidMethod
    private async void AddTemplateDialog_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape)
        {
            return;
        }

        // HideLastDialogAsync hides the dialog recorded last, and if none is recorded it only logs
        // a warning.
        var window = Locator.Current.GetService<MainWindow>()!;
        await window.HideLastDialogAsync().ConfigureAwait(false);
    }
}
