namespace Syvilin.Bat.Drop.Views.Template.Download;

using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Splat;

/// <summary>
/// Interaction logic for UpdateTemplateDialog.xaml
/// </summary>
public partial class UpdateTemplateDialog
{
/// <summary>
/// Initializes a new instance of the <see cref="UpdateTemplateDialog"/> class.
/// </summary>
    public UpdateTemplateDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.UpdateTemplateDialog_KeyUp;
    }

    private async void UpdateTemplateDialog_KeyUp(object sender, KeyEventArgs e)
    {
        // Only Enter confirms the dialog.
        if (e.Key == Key.Enter)
        {
            // Closes whichever dialog MainWindow showed last, so this relies on being the topmost
            // dialog.
            await Locator.Current.GetService<MainWindow>().HideLastDialogAsync().ConfigureAwait(false);
        }
    }
}
