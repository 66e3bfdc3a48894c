namespace Syvilin.Bat.Drop.Views.Template.Download;

using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Splat;

/// <summary>
/// Interaction logic for SelectTemplateForDownloadDialog.xaml
/// </summary>
public partial class SelectTemplateForDownloadDialog
{
/// <summary>
/// Initializes a new instance of the <see cref="SelectTemplateForDownloadDialog"/> class.
/// </summary>
    public SelectTemplateForDownloadDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.SelectTemplateForDownloadDialog_KeyUp;
    }

    private async void SelectTemplateForDownloadDialog_KeyUp(object sender, KeyEventArgs e)
    {
        // Other keys pass through.
        if (e.Key == Key.Enter)
        {
            // Enter hides the last dialog shown on MainWindow; KeyUp fires once on release, so
            // holding Enter closes only once.
            await Locator.Current.GetService<MainWindow>().HideLastDialogAsync().ConfigureAwait(false);
        }
    }
}
