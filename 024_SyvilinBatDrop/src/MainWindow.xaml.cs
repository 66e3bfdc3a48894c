/*
 * Shows and hides the dialogs stored in the window's resources, one at a time. ShowDialogAsync
 * runs under a static semaphore: it looks up the dialog by resource key, hides any dialog still in
 * lastDialog, then shows the new one and records it. HideLastDialogAsync clears lastDialog and
 * hides that dialog. F1 opens the about dialog.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NLog;

namespace Syvilin.Bat.Drop;
using BaseMetroDialog = MahApps.Metro.Controls.Dialogs.BaseMetroDialog;
/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// Static with a count of 1, so only one ShowDialogAsync runs at a time across all windows.
    /// </summary>
    private static readonly SemaphoreSlim semaphore = new(1, 1);
    private readonly Logger logger = LogManager.GetCurrentClassLogger();
    private BaseMetroDialog? lastDialog;
    /// <summary>
    /// Pause in milliseconds after each hide and before the next show.
    /// </summary>
    private const int DelayBetweenDialogs = 300;

    public MainWindow()
    {
        this.InitializeComponent();
        this.KeyDown += this.MainWindow_KeyDown;
    }

    private async void MainWindow_KeyDown(object sender, KeyEventArgs e)
    {
        // Reads the current state of F1 through Keyboard rather than through e.Key.
        if (Keyboard.IsKeyDown(Key.F1))
        {
            await this.ShowDialogAsync("AboutDialog");
        }
    }

    public async Task ShowDialogAsync(string dialogResourceName)
    {
        this.logger.Debug("Show dialog: " + dialogResourceName);

        await semaphore.WaitAsync();
        try
        {
            if (this.Resources.Contains(dialogResourceName) == false)
            {
                this.logger.Debug("Cannot show dialog: " + dialogResourceName);
                return;
            }

            // Only a BaseMetroDialog that is not yet visible is shown; asking for a dialog that is
            // already open is logged and ignored.
            if (this.Resources[dialogResourceName] is not BaseMetroDialog { IsVisible: false } dialog)
            {
                this.logger.Debug("Cannot show dialog: " + dialogResourceName);
                return;
            }

            if (this.lastDialog is not null)
            {
                this.logger.Debug("Another dialog is already shown. It must be close before: " + dialogResourceName + " will be shown.");
                await this.HideLastDialogAsync();
                await Task.Delay(DelayBetweenDialogs);
            }

            this.lastDialog = dialog;

            await this.ShowMetroDialogAsync(dialog);
        }
        finally
        {
            semaphore.Release();
        }
    }

    public async Task HideLastDialogAsync()
    {
        this.logger.Debug("Hide last dialog");
        if (this.lastDialog is null)
        {
            this.logger.Warn("Hide last dialog: dialog is null");
            return;
        }

        var closeLastDialog = this.lastDialog;
        // Cleared before the await, so a second call made during the hide finds no dialog and
        // returns.
        this.lastDialog = default;

        await this.HideMetroDialogAsync(closeLastDialog);

        await Task.Delay(DelayBetweenDialogs);
    }
}
