using MahApps.Metro.Controls.Dialogs;
using Splat;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Syvilin.Bat.Drop.Views.Helpers;

public partial class AboutDialog : CustomDialog
{
    public AboutDialog()
    {
        this.InitializeComponent();
        this.KeyUp += this.AboutDialog_KeyUp;
        // The version is read from the assembly's own metadata, so it always matches the running
        // build.
        this.versionText.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        this.copyrightText.Text = $"Copyright ©{DateTime.Now.Year} SYVILIN Electronics, s.r.o.";
    }

    private async void AboutDialog_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            await CloseAsync().ConfigureAwait(continueOnCapturedContext: true);
        }
    }

    /// <summary>
    /// Opens the link through the shell so the default browser handles it, and marks the event
    /// handled so the hyperlink does not navigate by itself.
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // We must use shell execute for launching URL.
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }

    private async void Button_Click(object sender, RoutedEventArgs e)
    {
        await CloseAsync().ConfigureAwait(continueOnCapturedContext: true);
    }

    private static async Task CloseAsync()
    {
        var window = Locator.Current.GetService<MainWindow>();
        await window.HideLastDialogAsync().ConfigureAwait(continueOnCapturedContext: true);
    }
}
