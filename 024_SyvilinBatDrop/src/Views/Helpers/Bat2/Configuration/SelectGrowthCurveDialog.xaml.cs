/*
 * Dialog for choosing a growth curve that closes when Enter is released.
 */
using MahApps.Metro.Controls.Dialogs;
using Splat;
using System.Windows.Controls;
using System.Windows.Input;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for SelectGrowthCurveDialog.xaml
    /// </summary>
    public partial class SelectGrowthCurveDialog : CustomDialog
    {
        public SelectGrowthCurveDialog()
        {
            InitializeComponent();

            KeyUp += SelectGrowthCurveDialog_KeyUp;
        }

        private async void SelectGrowthCurveDialog_KeyUp(object sender, KeyEventArgs e)
        {
            // event enter
            if (e.Key == Key.Enter)
            {
                // Hides whichever dialog was shown last on the main window resolved through Splat,
                // not this instance as such; with ConfigureAwait(false) any code after the await
                // could resume off the UI thread, and none follows.
                await Splat.Locator.Current.GetService<MainWindow>().HideLastDialogAsync().ConfigureAwait(false);
            }
        }
    }
}
