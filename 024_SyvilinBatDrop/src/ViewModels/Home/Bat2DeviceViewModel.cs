using DynamicData.Binding;
using ReactiveUI;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.ViewModels.Home;

/// <summary>
/// A stored scale: its configuration, the daily statistics downloaded from it (newest first), when
/// it was last downloaded, its weighing state and the detail view chosen for it.
/// </summary>
public class Bat2DeviceViewModel : ReactiveObject
{
    private Bat2ConfigurationViewModel configuration;
    private DateTimeOffset downloadTimeStamp;
    private WeighingStatus weighingStatus;
    private ScalePreview selectedPreview;

    public Bat2ConfigurationViewModel Configuration
    {
        get => configuration;
        set => this.RaiseAndSetIfChanged(ref configuration, value);
    }

    public ObservableCollectionExtended<DailyStatistic> Statistics { get; } = new();

    public DateTimeOffset DownloadTimeStamp
    {
        get => downloadTimeStamp;
        set => this.RaiseAndSetIfChanged(ref downloadTimeStamp, value);
    }

    public WeighingStatus WeighingStatus
    {
        get => weighingStatus;
        set => this.RaiseAndSetIfChanged(ref weighingStatus, value);
    }

    public ScalePreview SelectedPreview
    {
        get => selectedPreview;
        set => this.RaiseAndSetIfChanged(ref selectedPreview, value);
    }
}
