/*
 * Drives menu navigation across a fixed list of PageViewModels. A menu pick, or a navigation
 * reported by the base class, finds the page by title, refreshes its detail and bar menu, makes it
 * current and sets both selection indexes. ShowSubContent instead shows a new source in a copy of
 * the current page and keeps the menu selection as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Wpf.Controls.Models.Navigation;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.Views.Navigation;

namespace Syvilin.Wpf.Controls.ViewModels.Navigation
{
    public class StandardNavigationViewModel : NavigationViewModel, INavigationChanged
    {
        public StandardNavigationViewModel(NavigationService navService, IEnumerable<PageViewModel> pages)
            // The menu shows the first page's lists: the pages share one menu, as SelectionChanged
            // indexes the current page's lists.
            : base(navService, pages?.FirstOrDefault()?.MainMenuItems, pages?.FirstOrDefault()?.MainMenuOptionItems)
        {
            // With null pages the list stays null and no page becomes current.
            if (pages == null) { return; }

            this.pages = new List<PageViewModel>(pages);

            SetInitialPage();
        }

        /// <summary>
        /// Holds either an entry of pages or a copy made by ShowSubContent, and that copy is never
        /// added to pages.
        /// </summary>
        private PageViewModel currentPageViewModel;

        public PageViewModel CurrentPageViewModel
        {
            get => currentPageViewModel;
            set => SetProperty(ref currentPageViewModel, value);
        }

        private readonly List<PageViewModel> pages;

        private int selectedIndex;

        public int SelectedIndex
        {
            get => selectedIndex;
            set => SetProperty(ref selectedIndex, value);
        }

        private int selectedOptionIndex;

        public int SelectedOptionIndex
        {
            get => selectedOptionIndex;
            set => SetProperty(ref selectedOptionIndex, value);
        }

        public void SelectionChanged(int index, bool isOptional)
        {
            // Here index counts within the chosen list only; it is not the combined index that
            // PageViewModel uses.
            var item = !isOptional ? CurrentPageViewModel.MainMenuItems[index] : CurrentPageViewModel.MainMenuOptionItems[index];

            UpdateCurrentPage(item, item.BarMenu);

            // Runs after UpdateCurrentPage so that Map reads the newly chosen page.
            NavigateTo(CurrentPageViewModel.Map());
        }

        public void ShowSubContent(Uri source, Uri barMenu = null)
        {
            // Both indexes are saved first and restored last, option index before main index, so
            // the selection after this call matches the one before it.
            var index = SelectedIndex;
            var optionIndex = SelectedOptionIndex;

            // The copy leaves the page in pages unchanged, and its DetailPage is a fresh object,
            // so setting Source below changes only the copy.
            var copied = CopyCurrentPage();

            copied.DetailPage.Source = source;
            if (barMenu != null) { copied.BarMenu = barMenu; }
            
            CurrentPageViewModel = copied;
            NavigateTo(CurrentPageViewModel.Map());

            SelectedOptionIndex = optionIndex;
            SelectedIndex = index;
        }

        private void SetInitialPage()
        {
            CurrentPageViewModel = pages.FirstOrDefault();
            // Needs a non-empty main list on the first page, and that list's first item must carry
            // the title of one of the pages.
            if (CurrentPageViewModel != null) { SelectionChanged(0, false); }
        }

        private PageViewModel CopyCurrentPage()
        {
            return new PageViewModel(new PageModel {
                MainMenuItems = CurrentPageViewModel.MainMenuItems,
                OptionalMenuItems = CurrentPageViewModel.MainMenuOptionItems,
                BarMenu = CurrentPageViewModel.BarMenu,
                DefaultDetail = new PageViewModel.NavigationPage {
                    Title = CurrentPageViewModel.DetailPage.Title,
                    Source = CurrentPageViewModel.DetailPage.Source
                }
            });
        }

        private void UpdateCurrentPage(INavigationPage page, Uri barMenu)
        {
            // Title matching is case-sensitive and the first match wins; if no page matches,
            // FieldAccessException is thrown.
            var copied = pages.FirstOrDefault(f => f.DetailPage.Title.Equals(page.Title));
            if (copied == null)
            {
                throw new FieldAccessException($"Page: {page.Title} is not found in existed pages");
            }

            copied.DetailPage = new PageViewModel.NavigationPage {
                Title = page.Title,
                Source = page.Source
            };
            copied.BarMenu = barMenu;

            CurrentPageViewModel = copied;

            // The index comes from the page's default detail, not from the item that was picked.
            // Example: with three main items, index 4 gives SelectedIndex -1 and
            // SelectedOptionIndex 1, and index -1 sets both to -1.
            var index = copied.DefaultSelectedMenuIndex;

            if (index < CurrentPageViewModel.MainMenuItems.Count)
            {
                SelectedOptionIndex = -1;
                SelectedIndex = index;
            }
            else
            {
                SelectedIndex = -1;
                SelectedOptionIndex = index - CurrentPageViewModel.MainMenuItems.Count;
            }
        }

        protected override void Navigated(NavigationItem page)
        {
            UpdateCurrentPage(page.Item, page.BarMenu);
        }
    }
}
