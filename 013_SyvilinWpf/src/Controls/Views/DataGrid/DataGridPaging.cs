/*
 * A DataGrid that shows one page of a larger list at a time. Setting Pages caches its items and
 * calls UpdatePaging, which computes PageCount from PageSize and loads page 1. ChangePage clamps a
 * requested page number, replaces ItemsSource with that page's items and refreshes CurrentPage,
 * CanPrevious and CanNext. The previous and next commands pass ChangePage the current page minus
 * or plus one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syvilin.Wpf.Commands;

namespace Syvilin.Wpf.Controls.Views.DataGrid
{
    public class DataGridPaging : System.Windows.Controls.DataGrid
    {
        /// <summary>
        /// Cached sequence of the bound Pages; UpdatePaging and ChangePage read this, not Pages,
        /// when counting and slicing.
        /// </summary>
        private IEnumerable<object> innerPages;
        private const int DefaultPageSize = 5;

        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(DataGridPaging), new PropertyMetadata(0));

        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(DataGridPaging), new PropertyMetadata(0));

        public static readonly DependencyProperty PagesProperty =
            DependencyProperty.Register("Pages", typeof(IEnumerable), typeof(DataGridPaging),
                new PropertyMetadata(default(IEnumerable), PropertyChanged));

        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize",
            typeof(int), typeof(DataGridPaging), new PropertyMetadata(DefaultPageSize));

        public static readonly DependencyProperty CanPreviousProperty =
            DependencyProperty.Register("CanPrevious", typeof(bool), typeof(DataGridPaging), new PropertyMetadata(false));

        public static readonly DependencyProperty CanNextProperty =
            DependencyProperty.Register("CanNext", typeof(bool), typeof(DataGridPaging), new PropertyMetadata(false));

        public int CurrentPage
        {
            get => (int)GetValue(CurrentPageProperty);
            private set => SetValue(CurrentPageProperty, value);
        }

        public int PageCount
        {
            get => (int)GetValue(PageCountProperty);
            private set => SetValue(PageCountProperty, value);
        }

        public IEnumerable Pages
        {
            get => (IEnumerable)GetValue(PagesProperty);
            set => SetValue(PagesProperty, value);
        }

        public int PageSize
        {
            get => (int)GetValue(PageSizeProperty);
            // UpdatePaging runs only through this CLR setter. A binding or style sets
            // PageSizeProperty through the property system and does not reach this code.
            set
            {
                SetValue(PageSizeProperty, value);
                UpdatePaging();
            }
        }

        public bool CanPrevious
        {
            get => (bool)GetValue(CanPreviousProperty);
            private set => SetValue(CanPreviousProperty, value);
        }

        public bool CanNext
        {
            get => (bool)GetValue(CanNextProperty);
            private set => SetValue(CanNextProperty, value);
        }

        static DataGridPaging()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridPaging),
                new FrameworkPropertyMetadata(typeof(DataGridPaging)));
        }

        public DataGridPaging()
        {
            Loaded += DataGridPaging_Loaded;
        }

        private void DataGridPaging_Loaded(object sender, RoutedEventArgs e)
        {

            // Clears any selection each time the grid is loaded.
            SelectedItem = null;

        }

        private static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on PagesProperty, so this check always holds. A null
            // Pages leaves the cached items and the shown page as they were.
            if (e.Property.Name == "Pages")
            {
                var dataGridPaging = obj as DataGridPaging;
                if (dataGridPaging == null) return;
                if (dataGridPaging.Pages == null) return;

                dataGridPaging.innerPages = dataGridPaging.Pages.Cast<object>();

                dataGridPaging.UpdatePaging();
            }
        }

        public ICommand PreviousPageCommand =>
            new RelayCommand(() => { ChangePage(CurrentPage - 1); }, () => { return true; });

        public ICommand NextPageCommand =>
            new RelayCommand(() => { ChangePage(CurrentPage + 1); }, () => { return true; });

        private void ChangePage(int newPage)
        {
            // Pages are numbered from 1. The lower clamp runs first, so with PageCount 0 a request
            // for page 1 ends at 0.
            if (newPage < 1)
                newPage = 1;

            if (newPage > PageCount)
                newPage = PageCount;

            ItemsSource = innerPages.Page(newPage, PageSize);
            CurrentPage = newPage;
            UpdateCommands();
        }

        private void UpdatePaging()
        {
            if (Pages == null)
            {
                PageCount = 0;
                return;
            }

            var itemsCount = innerPages.Count();

            // Example: 12 items with PageSize 5 give Ceiling(2.4) = 3 pages, 3 items give 1, and
            // no items give 0.
            var pageCount = itemsCount == 0
                ? 0
                : itemsCount < PageSize
                    ? 1
                    : (int)System.Math.Ceiling((double)itemsCount / PageSize);

            PageCount = pageCount;
            ChangePage(1);
        }

        private void UpdateCommands()
        {
            // With PageCount 0 and CurrentPage 0 both flags are false; on page 3 of 3 only
            // CanPrevious is true.
            CanPrevious = CurrentPage > 1;
            CanNext = CurrentPage < PageCount;

            ((RelayCommand)PreviousPageCommand).RefreshCanExecuteChanged();
            ((RelayCommand)NextPageCommand).RefreshCanExecuteChanged();
        }
    }
}
