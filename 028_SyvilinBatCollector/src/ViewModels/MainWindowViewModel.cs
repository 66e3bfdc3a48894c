/*
 * Main window view model that adds cloud-login dialog handling to standard navigation. The dialog
 * is shown when the cloud connection reports lost and hidden when it reports restored, but only
 * once RegisterDialogCoordinator has been called. Before that, both helpers return without acting.
 * Registration itself shows the dialog right away if it is not visible. Show and hide run through
 * Task.Run, so neither the event raiser nor the caller waits while the dialog is awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syvilin.Bat.Collector.ViewModels.Cloud;
using Syvilin.Bat.Collector.ViewModels.Helper;
using Syvilin.Wpf.Controls.Models.Navigation;
using Syvilin.Wpf.Controls.ViewModels;
using Syvilin.Wpf.Controls.ViewModels.Navigation;

namespace Syvilin.Bat.Collector.ViewModels
{
    public class MainWindowViewModel : StandardNavigationViewModel
    {
        #region Fields

        private bool isDialogCoordinatorRegistered;

        #endregion

        public MainWindowViewModel(LoginDialog dialog, NavigationService navService,
            IEnumerable<PageViewModel> pages, CloudConnectionViewModel connectionVm)
            : base(navService, pages)
        {
            this.Dialog = dialog;

            connectionVm.CloudConnectionChanged += this.ConnectionWatcher_CloudConnectionChanged;
        }

        #region Public methods
        public void RegisterDialogCoordinator()
        {
            this.isDialogCoordinatorRegistered = true;
            Task.Run(async () =>
            {
                await this.ShowLoginDialogAsync();
            });
        }
        #endregion

        /// <summary>
        /// Gets the cloud login dialog model.
        /// </summary>
        public LoginDialog Dialog { get; }

        #region Private Methods
        private async Task ShowLoginDialogAsync()
        {
            // Skips when not registered or when the dialog is already visible, so a second
            // lost-connection event does not show it again.
            if (!this.isDialogCoordinatorRegistered || this.Dialog.IsVisible)
            {
                return;
            }

            await this.Dialog.ShowDialogAsync();
        }

        private async Task HideLoginDialogAsync()
        {
            // Mirrors the show guard: hiding is skipped when the dialog is not visible.
            if (!this.isDialogCoordinatorRegistered || !this.Dialog.IsVisible)
            {
                return;
            }

            await this.Dialog.HideDialogAsync();
        }

        #endregion

        #region Event Handlers
        private void ConnectionWatcher_CloudConnectionChanged(object sender, bool e)
        {
            Task.Run(async () =>
            {
                if (e)
                {
                    await this.HideLoginDialogAsync();
                    return;
                }

                await this.ShowLoginDialogAsync();
            });
        }
        #endregion
    }
}
