namespace Syvilin.Bat.Drop.Models.Enums;

/// <summary>
/// Names of the download dialogs; the member name is the dialog's resource key in MainWindow.
/// </summary>
public enum DialogNames
{
    UpdateBat2ConnectFlockDialog,
    Bat2ConnectSelectFlockDialog,
    SelectDataForDownloadDialog,
    DownloadDialog,
    CreateScaleDialog,
    UpdateScaleDialog
}
