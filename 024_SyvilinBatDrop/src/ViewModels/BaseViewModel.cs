using ReactiveUI;
using Splat;
using System;
using System.Data.Common;
using System.Threading.Tasks;
using System.Windows;
using Syvilin.Bat.Drop.Repository;
using Syvilin.Wpf.Controls.Models.Navigation;

namespace Syvilin.Bat.Drop.ViewModels
{
    /// <summary>
    /// base viewmodel
    /// </summary>
    public abstract class BaseViewModel : ReactiveObject
    {
        /// <summary>
        /// Gets the navigation service of the main window
        /// </summary>
        public static NavigationServiceEx NavigationService => Splat.Locator.Current.GetService<MainWindowViewModel>()?.NavigationService;

        /// <summary>
        /// Gets the globel dataContext which contains all alaeu, flocks, logs, etc
        /// </summary>
        public static DataContext DataContext => Splat.Locator.Current.GetService<DataContext>();

        /// <summary>
        /// Shows the dialog with the given name in the main dialog service
        /// </summary>
        public static async Task ShowDialogAsync(string dialogName)
        {
            // Showing a dialog has to run on the UI thread. Because the action is an async lambda,
            // the returned task completes when the dispatcher starts it, not when the dialog is
            // shown.
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await Splat.Locator.Current.GetService<MainWindow>().ShowDialogAsync(dialogName).ConfigureAwait(true);
            }));
        }

        /// <summary>
        /// Hides the last dialog of the main dialog service
        /// </summary>
        public static async Task CloseLastDialogAsync()
        {
            // The task completes when the dispatcher starts the action, not when the dialog has
            // been hidden.
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await Splat.Locator.Current.GetService<MainWindow>().HideLastDialogAsync().ConfigureAwait(true);
            }));
        }

        /// <summary>
        /// Makes a back navigation
        /// </summary>
        public static void NavigateBack()
        {
            MainWindowViewModel context = Splat.Locator.Current.GetService<MainWindowViewModel>();

            // Navigation happens only when there is history to go back to.
            if (context.CanGoBack == true)
            {
                context.GoBackCommand.Execute().Subscribe();
            }
        }
    }
}
