/*
 * Holds the options for DropMessageBox.ShowAsync. The defaults show Yes and No with localized
 * texts, hide and disable Cancel, enable No, and set the content width to 320.
 */
using Syvilin.Bat.Drop.Properties;

namespace Syvilin.Bat.Drop;

public class MessageBoxSettings
{
    /// <summary>
    /// Width in WPF device-independent units.
    /// </summary>
    private const double DefaultContentWidth = 320;

    public MessageBoxSettings()
    {
        this.ShowNoCommand = true;
        this.ShowCancelCommand = false;
        this.UseCancelCommand = false;
        this.YesButtonText = Resources.Yes;
        this.NoButtonText = Resources.No;
        this.CancelButtonText = Resources.Cancel;
        this.ContentWidth = DefaultContentWidth;
        this.IsNoButtonEnabled = true;
    }

    public bool ShowNoCommand { get; set; }

    public bool ShowCancelCommand { get; set; }

    public bool UseCancelCommand { get; set; }

    public string YesButtonText { get; set; }

    public string NoButtonText { get; set; }

    public bool IsNoButtonEnabled { get; set; }

    public string CancelButtonText { get; set; }

    public double ContentWidth { get; set; }
}
