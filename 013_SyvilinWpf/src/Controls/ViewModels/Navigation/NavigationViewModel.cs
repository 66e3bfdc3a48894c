/*
 * Drives a navigation menu over a navigation service. Menu selections call SelectionChanged, which
 * navigates to the chosen page, and the service's Navigated event flows back to set SelectedIndex
 * and SelectedOptionIndex by matching the new URI against each menu. The isNavigated flag links
 * the two directions by blocking SelectionChanged while the handler writes the indexes. After each
 * navigation the handler may clear history on the first main item, passes any NavigationItem extra
 * data to the Navigated hook and re-raises CanGoBack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Windows.Navigation;
using DynamicData;
using ReactiveUI;
using Splat;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Controls.Models.Navigation;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.Views.Navigation;

namespace Syvilin.Wpf.Controls.ViewModels.Navigation
{
    public class NavigationViewModel : ErrorValidationViewModel, INavigationChanged
    {
        private int selectedIndex;
        private int selectedOptionIndex;
        private bool isNavigated;

        /// <summary>
        /// Only the service is required; null menu lists become empty collections. The constructor
        /// subscribes to Navigated, which keeps the selected indexes in step with the service.
        /// </summary>
        public NavigationViewModel(NavigationServiceEx navigationService,
            IEnumerable<INavigationPage> menuItems, IEnumerable<INavigationPage> menuOptionItems)
        {
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));

            NavigationService = navigationService;
            MainMenuItems = menuItems == null
                ? new ObservableCollection<INavigationPage>()
                : new ObservableCollection<INavigationPage>(menuItems);

            MainMenuOptionItems = menuOptionItems == null
                ? new ObservableCollection<INavigationPage>()
                : new ObservableCollection<INavigationPage>(menuOptionItems);

            GoBackCommand = ReactiveCommand.Create(GoBackRoutine);

            NavigationService.Navigated += NavigationService_Navigated;
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set => this.RaiseAndSetIfChanged(ref selectedIndex, value);
        }

        public int SelectedOptionIndex
        {
            get => selectedOptionIndex;
            set => this.RaiseAndSetIfChanged(ref selectedOptionIndex, value);
        }

        public ObservableCollection<INavigationPage> MainMenuItems { get; private set; }
        public ObservableCollection<INavigationPage> MainMenuOptionItems { get; private set; }
        /// <summary>
        /// Read straight from the service, so it has no change notification of its own; the
        /// Navigated handler raises it by name after every navigation.
        /// </summary>
        public bool CanGoBack => NavigationService.CanGoBack;

        public ReactiveCommand<Unit, Unit> GoBackCommand { get; }
        public NavigationServiceEx NavigationService { get; }

        public bool ClearHistoryOnHomePage { get; set; } = false;

        public void NavigateTo(Uri page)
        {
            // A null URI is ignored, and the result of Navigate is only logged.
            if (page == null)
                return;

            var result = NavigationService.Navigate(page, null);

            this.Log().Debug($"Navigate to: {page}; result: {result}");
        }

        /// <summary>
        /// Navigates to the item's page; the item goes along as the navigation's extra data, so
        /// Navigated(NavigationItem) gets it back.
        /// </summary>
        public void NavigateTo(NavigationItem item)
        {
            if (item?.Item?.Source == null)
                return;

            var result = NavigationService.Navigate(item.Item.Source, item);

            this.Log().Debug($"Navigate to: {item.Item.Source}; result: {result}");
        }

        /// <summary>
        /// Called when a navigation started with a NavigationItem has arrived.
        /// </summary>
        protected virtual void Navigated(NavigationItem page)
        {
        }

        private void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            isNavigated = true;

            // Both lists are searched on every navigation, so an index is -1 when the page belongs
            // to the other list or to neither.
            SelectedIndex = FindUriIndex(MainMenuItems, e.Uri);
            SelectedOptionIndex = FindUriIndex(MainMenuOptionItems, e.Uri);

            // Index 0 is the first main menu item. With ClearHistoryOnHomePage set, reaching it
            // calls ClearHistory before CanGoBack is re-raised below.
            if (SelectedIndex == 0 && ClearHistoryOnHomePage)
            {
                NavigationService.ClearHistory();
            }

            if (e.ExtraData is NavigationItem item)
            {
                Navigated(item);
            }

            this.RaisePropertyChanged(nameof(CanGoBack));
            isNavigated = false;
        }

        private static int FindUriIndex(IEnumerable<INavigationPage> pages, Uri uri)
        {
            // Matches by case-insensitive substring: a page matches when its Source text, or the
            // text of any of its children, contains the navigated URI text. For example, URI
            // "Settings.xaml" matches a page whose Source is "/Views/Settings.xaml". The first
            // match wins, and -1 means no match.
            var source = uri.ToString();

            var page = pages.FirstOrDefault(f =>
            {
                if (!f.Source.ToString().Contains(source, StringComparison.OrdinalIgnoreCase))
                {
                    var child = f.GetChildren()
                        ?.FirstOrDefault(s => s.ToString().Contains(source, StringComparison.OrdinalIgnoreCase));
                    return child != null;
                }

                return true;
            });

            return page != null ? pages.IndexOf(page) : -1;
        }

        private void GoBackRoutine()
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        public void SelectionChanged(int index, bool isOptional)
        {
            // This is true only while the Navigated handler runs, so index changes made there do
            // not start a second navigation.
            if (isNavigated)
            {
                return;
            }

            var page = !isOptional ? MainMenuItems[index] : MainMenuOptionItems[index];
            NavigateTo(page.Source);
        }
    }
}
