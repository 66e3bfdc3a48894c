namespace Syvilin.Bat.Drop.Views.Template.Download;

using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Splat;

/// <summary>
/// Interaction logic for CreateTemplateDialog.xaml
/// </summary>
public partial class CreateTemplateDialog
{
/// <summary>
/// Initializes a new instance of the <see cref="CreateTemplateDialog"/> class.
/// </summary>
    public CreateTemplateDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.CreateTemplateDialog_KeyUp;
    }

    private async void CreateTemplateDialog_KeyUp(object sender, KeyEventArgs e)
    {
        // Other keys are ignored.
        if (e.Key == Key.Enter)
        {
            // Enter closes the most recently shown dialog on MainWindow, which must be registered
            // with Splat's locator.
            await Locator.Current.GetService<MainWindow>().HideLastDialogAsync().ConfigureAwait(false);
        }
    }
}
