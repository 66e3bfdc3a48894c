using System.Windows;
using Autofac;
using Syvilin.Bat.Collector.IoC;
using Syvilin.Bat.Collector.ViewModels;
using Syvilin.Bat.Collector.Views;
using Syvilin.Bat.Collector.Views.Dialogs;
using Syvilin.Wpf.Controls.Models.Navigation;
using Syvilin.Wpf.Helpers;

namespace Syvilin.Bat.Collector
{
    /// <summary>
    /// Joins the parts in the container (the service's watcher starts with it), then shows the main window with the
    /// locator's main window view model.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Must run before Build, because building the container already creates the
            // auto-activated watcher.
            DispatcherHelper.Initialize();
            ContainerLocator.Build(builder =>
            {
                builder.RegisterModule(new CollectorModule());
                builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
                builder.RegisterType<MainWindowViewModel>().SingleInstance();
                builder.RegisterType<MainWindow>().SingleInstance();
                // Not a single instance, so each resolve creates a new dialog.
                builder.RegisterType<TryLoginDialog>();
            });

            var locator = new ViewModelLocator();
            // Stored as a resource before MainWindow is resolved, so XAML that looks up "Locator"
            // can find it.
            Resources["Locator"] = locator;
            var window = ContainerLocator.Resolve<MainWindow>();
            window.DataContext = locator.MainWindowViewModel;
            MainWindow = window;
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Container is null if the program exits before Build has completed. Disposing it
            // disposes the single instances it owns.
            ContainerLocator.Container?.Dispose();
            base.OnExit(e);
        }
    }
}
