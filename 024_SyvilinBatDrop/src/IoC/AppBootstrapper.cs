/*
 * Builds the application's object graph at startup: RegisterParts keeps the resolver in a static
 * field, registers navigation and the data context, then creates the view models and the main
 * window. Constant registrations give one shared instance, while factory registrations build a new
 * one on each resolve. Download and navigation callbacks look up their targets only when invoked.
 * The four static page models feed both the menus and the sub-page callbacks, and Dispose releases
 * the download view model.
 */
using System.Diagnostics.CodeAnalysis;
using Splat;
using Syvilin.Bat.Drop.Models.Pages;
using Syvilin.Bat.Drop.Repository;
using Syvilin.Bat.Drop.ViewModels;
using Syvilin.Bat.Drop.ViewModels.Feedback;
using Syvilin.Bat.Drop.ViewModels.Helpers;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2.Configuration;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;
using Syvilin.Bat.Drop.ViewModels.Home;
using Syvilin.Bat.Drop.ViewModels.Home.Download;
using Syvilin.Bat.Drop.ViewModels.Settings;
using Syvilin.Bat.Drop.ViewModels.Template;
using Syvilin.Bat.Drop.ViewModels.Template.Download;
using Syvilin.Wpf.Controls.Models.Navigation;

namespace Syvilin.Bat.Drop.IoC;

public sealed class AppBootstrapper : IDisposable
{
    private static readonly HomeModel homeModel = new();
    private static readonly TemplateModel templateModel = new();
    private static readonly FeedbackModel feedbackModel = new();
    private static readonly SettingsModel settingsModel = new();
    /// <summary>
    /// Set by RegisterParts; RegisterViewModels and RegisterViews read it, so they must run only
    /// after that assignment.
    /// </summary>
    private static IMutableDependencyResolver resolver = null!;
    private static DownloadViewModel downloadVm = null!;

    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "<Ausstehend>")]
    public static void RegisterParts(IMutableDependencyResolver dependencyResolver)
    {
        if (dependencyResolver is null) throw new ArgumentNullException(nameof(dependencyResolver));

        resolver = dependencyResolver; // quick and dirty

        var navService = new NavigationServiceEx();
        // The factory returns the same instance each time, so every resolve of INavigationService
        // and the MainWindowViewModel share one navigation service.
        dependencyResolver.Register<INavigationService>(() => navService);
        dependencyResolver.RegisterConstant(new DataContext());

        RegisterViewModels(navService);
        RegisterViews();
    }

    private static void RegisterViews()
    {
        resolver.RegisterConstant(new MainWindow());
    }

    private static void RegisterViewModels(NavigationServiceEx navService)
    {
        resolver.RegisterConstant(new GeneralSettingsViewModel());
        resolver.RegisterConstant(new MainWindowViewModel(navService, GetMainMenuItems(), GetOptionalMenuItems()));

        // homeVm must exist before DownloadViewModel, which takes it in its constructor, so the
        // download callback looks the DownloadViewModel up at call time instead of capturing it.
        // ElementAt(0) takes HomeModel's only child, the scale detail view.
        var homeVm = new HomeViewModel(CreateActionForDisplaySubContent(homeModel.GetChildren().ElementAt(0)),
            async () => { await Locator.Current.GetService<DownloadViewModel>()!.DownloadScaleDataAsync(false).ConfigureAwait(true); });
        resolver.RegisterConstant(homeVm);

        downloadVm = new DownloadViewModel(homeVm);
        resolver.RegisterConstant(downloadVm);

        // The delegate reads homeVm.SelectedDevice each time it runs, so a new dialog sees the
        // current selection.
        resolver.Register(() => new ExportStatisticsDialogViewModel(() => homeVm.SelectedDevice));

        resolver.RegisterConstant(
            new FeedbackViewModel(CreateActionForDisplaySubContent(feedbackModel.GetChildren().ElementAt(0))));

        var templatesVm = new TemplatesViewModel(
            CreateActionForDisplaySubContent(templateModel.GetChildren().ElementAt(0)),
            async () =>
            {
                await Locator.Current.GetService<DownloadConfigurationViewModel>()!.DownloadConfigurationAsync().ConfigureAwait(true);
            });
        resolver.RegisterConstant(templatesVm);
        resolver.Register(() => new AddTemplateDialogViewModel(templatesVm));
        resolver.Register(() => new AddTemplateChooseScaleDialogViewModel());
        resolver.Register(() => new AddTemplateBat2ConnectDialogViewModel(templatesVm));
        resolver.RegisterConstant(new DownloadConfigurationViewModel(templatesVm));

        // Yields null when the selected template is not a Bat2TemplateViewModel or has no
        // configuration.
        resolver.Register(() =>
            new SelectGrowthCurveDialogViewModel(() => (templatesVm.SelectedTemplate as Bat2TemplateViewModel)
                ?.Configuration?.SelectedFlock));

        resolver.RegisterConstant(new MessageBoxDialogViewModel());
        resolver.RegisterConstant(new SelectHwTypeDialogViewModel());
        resolver.RegisterConstant(new EnterNameDialogViewModel());

        // Unlike the home page callback, which passes false, this one passes true to
        // DownloadScaleDataAsync.
        resolver.Register(() => new ViewModels.Home.ScaleDetailViewModel(templatesVm, homeVm,
            async () => { await Locator.Current.GetService<DownloadViewModel>()!.DownloadScaleDataAsync(true).ConfigureAwait(true); }));
    }

    private static IList<Syvilin.Wpf.Controls.Models.Page.INavigationPage> GetMainMenuItems()
    {
        return [homeModel, templateModel];
    }

    private static IList<Syvilin.Wpf.Controls.Models.Page.INavigationPage> GetOptionalMenuItems()
    {
        return [feedbackModel, settingsModel];
    }

    /// <summary>
    /// Resolves MainWindowViewModel each time the action runs and navigates it to the given page
    /// Uri.
    /// </summary>
    private static Action CreateActionForDisplaySubContent(Uri content)
    {
        return () => { Locator.Current.GetService<MainWindowViewModel>()!.NavigateTo(content); };
    }

    #region Implementation of IDisposable

    /// <inheritdoc />
    public void Dispose()
    {
        // The null-conditional call covers the case where RegisterParts never ran and downloadVm
        // is still null.
        downloadVm?.Dispose();
    }

    #endregion
}
