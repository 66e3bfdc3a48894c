/*
 * Gives views one property per view model, and each property resolves from Splat's Locator.Current
 * on every read. Types registered as constants in AppBootstrapper come back as the same instance
 * each time, while the factory-registered dialogs and the scale detail view model come back new on
 * every read. The null-forgiving operator only silences the compiler, so the getters rely on
 * RegisterParts having run first.
 */
using Splat;
using Syvilin.Bat.Drop.ViewModels;
using Syvilin.Bat.Drop.ViewModels.Feedback;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2.Configuration;
using Syvilin.Bat.Drop.ViewModels.Home;
using Syvilin.Bat.Drop.ViewModels.Home.Download;
using Syvilin.Bat.Drop.ViewModels.Settings;
using Syvilin.Bat.Drop.ViewModels.Template;
using Syvilin.Bat.Drop.ViewModels.Template.Download;

namespace Syvilin.Bat.Drop.IoC;

public class ViewModelLocator
{
    public MainWindowViewModel MainWindowViewModel
    {
        get { return Locator.Current.GetService<MainWindowViewModel>()!; }
    }

    public HomeViewModel HomeViewModel
    {
        get { return Locator.Current.GetService<HomeViewModel>()!; }
    }

    /// <summary>
    /// Factory-registered: each read builds a new instance bound to the shared templates and home
    /// view models.
    /// </summary>
    public ScaleDetailViewModel ScaleDetailViewModel
    {
        get { return Locator.Current.GetService<ScaleDetailViewModel>()!; }
    }

    public DownloadViewModel DownloadViewModel
    {
        get { return Locator.Current.GetService<DownloadViewModel>()!; }
    }

    /// <summary>
    /// Each read builds a new dialog whose device delegate reads the home page's current selection.
    /// </summary>
    public ExportStatisticsDialogViewModel ExportStatisticsDialogViewModel
    {
        get { return Locator.Current.GetService<ExportStatisticsDialogViewModel>()!; }
    }

    public TemplatesViewModel TemplatesViewModel
    {
        get { return Locator.Current.GetService<TemplatesViewModel>()!; }
    }


    /// <summary>
    /// New per read; its flock delegate may yield null when no Bat2 template with a configuration
    /// is selected.
    /// </summary>
    public SelectGrowthCurveDialogViewModel SelectGrowthCurveDialogViewModel
    {
        get { return Locator.Current.GetService<SelectGrowthCurveDialogViewModel>()!; }
    }

    /// <summary>
    /// New per read, bound to the shared templates view model.
    /// </summary>
    public AddTemplateDialogViewModel AddTemplateDialogViewModel
    {
        get { return Locator.Current.GetService<AddTemplateDialogViewModel>()!; }
    }

    public DownloadConfigurationViewModel DownloadConfigurationViewModel
    {
        get { return Locator.Current.GetService<DownloadConfigurationViewModel>()!; }
    }

    /// <summary>
    /// New per read, with no shared dependencies passed in.
    /// </summary>
    public AddTemplateChooseScaleDialogViewModel AddTemplateChooseScaleDialogViewModel
    {
        get { return Locator.Current.GetService<AddTemplateChooseScaleDialogViewModel>()!; }
    }

    /// <summary>
    /// New per read, bound to the shared templates view model.
    /// </summary>
    public AddTemplateBat2ConnectDialogViewModel AddTemplateBat2ConnectDialogViewModel
    {
        get { return Locator.Current.GetService<AddTemplateBat2ConnectDialogViewModel>()!; }
    }

    public FeedbackViewModel FeedbackViewModel
    {
        get { return Locator.Current.GetService<FeedbackViewModel>()!; }
    }

    public GeneralSettingsViewModel GeneralSettingsViewModel
    {
        get { return Locator.Current.GetService<GeneralSettingsViewModel>()!; }
    }

    public MessageBoxDialogViewModel MessageBoxDialogViewModel
    {
        get { return Locator.Current.GetService<MessageBoxDialogViewModel>()!; }
    }

    public SelectHwTypeDialogViewModel SelectHwTypeDialogViewModel
    {
        get { return Locator.Current.GetService<SelectHwTypeDialogViewModel>()!; }
    }

    public EnterNameDialogViewModel EnterNameDialogViewModel
    {
        get { return Locator.Current.GetService<EnterNameDialogViewModel>()!; }
    }
}
