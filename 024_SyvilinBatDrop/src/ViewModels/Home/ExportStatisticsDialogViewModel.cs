using System.Reactive;
using Microsoft.Win32;
using ReactiveUI;
using Splat;
using Syvilin.Bat.Drop.Export;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Properties;

namespace Syvilin.Bat.Drop.ViewModels.Home;

/// <summary>
/// Exports the statistics of the scale selected when the dialog was opened: the user picks a format
/// and a file, and Exporter writes it.
/// </summary>
public class ExportStatisticsDialogViewModel : BaseViewModel
{
    /// <summary>
    /// This is called only when the export runs. A null device ends the export with no message.
    /// </summary>
    private readonly Func<Bat2DeviceViewModel> getDevice;
    private ExportFormat selectedFormat;

    public ExportStatisticsDialogViewModel(Func<Bat2DeviceViewModel> getDevice)
    {
        this.getDevice = getDevice ?? throw new ArgumentNullException(nameof(getDevice));
        ExportCommand = ReactiveCommand.CreateFromTask(ExportAsync);
        CancelCommand = ReactiveCommand.CreateFromTask(CloseLastDialogAsync);
    }

    /// <summary>
    /// Every ExportFormat value in declaration order. SelectedFormat starts at the enum's default
    /// value.
    /// </summary>
    public IEnumerable<ExportFormat> Formats { get; } = Enum.GetValues(typeof(ExportFormat)).Cast<ExportFormat>().ToList();

    public ExportFormat SelectedFormat
    {
        get => selectedFormat;
        set => this.RaiseAndSetIfChanged(ref selectedFormat, value);
    }

    public ReactiveCommand<Unit, Unit> ExportCommand { get; }

    public ReactiveCommand<Unit, Unit> CancelCommand { get; }

    private async Task ExportAsync()
    {
        var device = getDevice();
        if (device is null)
        {
            return;
        }

        // Read once, so the file filter, the log and the Exporter all use the same format even if
        // the selection changes.
        var format = SelectedFormat;
        var saveFileDialog = new SaveFileDialog
        {
            Filter = format == ExportFormat.DataExport ? "Zip (*.zip)|*.zip" : "Excel (*.xlsx)|*.xlsx",
            FileName = device.Configuration.Name
        };
        // ShowDialog returns false or null when the user cancels. Only true goes on.
        if (saveFileDialog.ShowDialog() != true)
        {
            return;
        }

        var fileName = saveFileDialog.FileName;
        // The dialog closes before the export starts. ConfigureAwait(true) keeps the logging and
        // Task.Run start on the UI context.
        await CloseLastDialogAsync().ConfigureAwait(true);
        this.Log().Info($"Export statistics of {device.Configuration.Name} as {format} to {fileName}");

        bool exported;
        try
        {
            // The export runs off the UI thread. After ConfigureAwait(false), the rest may
            // continue on a pool thread.
            exported = await Task.Run(() => new Exporter(format).Export(fileName, device)).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            this.Log().Error(e, "Export of statistics failed");
            exported = false;
        }

        if (!exported)
        {
            await DropMessageBox.ShowAsync(Resources.ExportFail, Resources.ExportFailText,
                new MessageBoxSettings { UseCancelCommand = true, ShowNoCommand = false, YesButtonText = Resources.Ok }).ConfigureAwait(false);
        }
    }
}
