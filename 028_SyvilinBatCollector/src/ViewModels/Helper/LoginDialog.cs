using System;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using Syvilin.Bat.Collector.IoC;
using Syvilin.Bat.Collector.Views.Dialogs;

namespace Syvilin.Bat.Collector.ViewModels.Helper
{
    /// <summary>
    /// Shows and hides the cloud login dialog on the main window; its cancel runs the cancel action and hides it.
    /// </summary>
    public class LoginDialog
    {
        private readonly DialogCoordinator coordinator;
        private readonly TryLoginDialog view;

        public LoginDialog(DialogCoordinator coordinator, TryLoginDialog view, Action cancelAction)
        {
            this.coordinator = coordinator;
            this.view = view;
            // The cancel action runs before the dialog is hidden.
            view.Cancelled += async (sender, e) =>
            {
                cancelAction?.Invoke();
                await HideDialogAsync();
            };
        }

        public bool IsVisible { get; private set; }

        public async Task ShowDialogAsync()
        {
            // Set before the await, so IsVisible is already true while the dialog is still
            // opening.
            IsVisible = true;
            // The main window's view model is the dialog's context and is resolved again on each
            // call.
            await coordinator.ShowMetroDialogAsync(ContainerLocator.Resolve<MainWindowViewModel>(), view);
        }

        public async Task HideDialogAsync()
        {
            IsVisible = false;
            await coordinator.HideMetroDialogAsync(ContainerLocator.Resolve<MainWindowViewModel>(), view);
        }
    }
}
