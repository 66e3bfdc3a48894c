/*
 * Main window view model that hands its navigation service and two sets of navigation pages, the
 * menu items and the menu option items, straight to NavigationViewModel and adds no behaviour of
 * its own.
 */
using ReactiveUI;
using System.Collections.Generic;
using System.Windows;
using Syvilin.Wpf.Controls.Models.Navigation;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels.Navigation;

namespace Syvilin.Bat.Drop.ViewModels
{
    /// <summary>
    /// The ViewModel of the MainWindow
    /// </summary>
    public class MainWindowViewModel : NavigationViewModel
    {
        #region Constructors

        public MainWindowViewModel(NavigationServiceEx navigationService, IEnumerable<INavigationPage> menuItems, IEnumerable<INavigationPage> menuOptionItems) : base(
            navigationService, menuItems, menuOptionItems)
        {
        }

        #endregion
    }
}
