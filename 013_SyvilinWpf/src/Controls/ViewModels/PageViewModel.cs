/*
 * Holds one page of the navigation shell: copies of its main and optional menu lists, a bar menu
 * source, and a detail page that starts as a copy of the default one. The constructor finds where
 * the default page sits in the menus, and Map packs all of this into a NavigationItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syvilin.Wpf.Controls.Models.Navigation;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Wpf.Controls.ViewModels
{
    public class PageViewModel : ErrorValidationViewModel
    {
        public INavigationPage DefaultDetailPage { get; private set; }
        /// <summary>
        /// A combined index: main items use their own position, and option items add the main
        /// list's count. It is -1 when neither list holds the default source.
        /// </summary>
        public int DefaultSelectedMenuIndex { get; private set; }
        public ObservableCollection<IMenuPage> MainMenuItems { get; private set; }
        public ObservableCollection<IMenuPage> MainMenuOptionItems { get; private set; }

        public class NavigationPage : IMenuPage
        {
            public string Title { get; set; }
            public Uri Source { get; set; }
            public StockIcon Icon => throw new NotImplementedException();

            public Uri BarMenu => throw new NotImplementedException();

            public IEnumerable<Uri> GetChildren() => Enumerable.Empty<Uri>();
        }

        private Uri barMenu;

        public Uri BarMenu
        {
            get => barMenu;
            set => SetProperty(ref barMenu, value);
        }

        private INavigationPage detailPage;

        public INavigationPage DetailPage
        {
            get => detailPage;
            set => SetProperty(ref detailPage, value);
        }

        public PageViewModel(PageModel model)
        {
            // A null model leaves every property null.
            if (model == null) { return; }

            MainMenuItems = model.MainMenuItems == null ? new ObservableCollection<IMenuPage>() : new ObservableCollection<IMenuPage>(model.MainMenuItems);
            MainMenuOptionItems = model.OptionalMenuItems == null ? new ObservableCollection<IMenuPage>() : new ObservableCollection<IMenuPage>(model.OptionalMenuItems);
            BarMenu = model.BarMenu;
            DefaultDetailPage = model.DefaultDetail;

            InitSelectedMenuIndex();

            // Title and source are copied into a new object, so later changes to DetailPage.Source
            // leave the model's default page untouched. DefaultDetail must not be null here.
            DetailPage = new NavigationPage {
                Title = DefaultDetailPage.Title,
                Source = DefaultDetailPage.Source
            };
        }

        public NavigationItem Map()
        {
            // SelectedMenuIndex carries the default page's index, not the index that is currently
            // selected.
            return new NavigationItem {
                MainMenuItems = MainMenuItems,
                OptionalMenuItems = MainMenuOptionItems,
                BarMenu = BarMenu,
                Item = DetailPage,
                SelectedMenuIndex = DefaultSelectedMenuIndex
            };
        }

        private void InitSelectedMenuIndex()
        {
            // The main list is searched first, so a source found in both lists resolves to the
            // main one; Uri == compares values. Example: with three main items, a default that
            // matches the second option item gives 1 + 3 = 4.
            var selected = MainMenuItems.FirstOrDefault(f => f.Source == DefaultDetailPage.Source);
            if (selected == null)
            {
                selected = MainMenuOptionItems.FirstOrDefault(f => f.Source == DefaultDetailPage.Source);
                DefaultSelectedMenuIndex = MainMenuOptionItems.IndexOf(selected);
                if (DefaultSelectedMenuIndex >= 0)
                {
                    DefaultSelectedMenuIndex += MainMenuItems.Count();
                }
            }
            else
            {
                DefaultSelectedMenuIndex = MainMenuItems.IndexOf(selected);
            }
        }
    }
}
