using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syvilin.Wpf.Controls.Views.Navigation
{
    /// <summary>
    /// The main menu, the optional menu and the page frame of a navigation view model (its
    /// DataContext); a click on a menu entry is handed to the view model as INavigationChanged.
    /// </summary>
    public partial class NavigationView : UserControl
    {
        public NavigationView()
        {
            InitializeComponent();
        }

        private void MainItems_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) =>
            MenuItemClicked((ListBox)sender, e, false);

        private void OptionItems_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) =>
            MenuItemClicked((ListBox)sender, e, true);

        /// <summary>
        /// A click that hit no entry is ignored.
        /// </summary>
        private void MenuItemClicked(ListBox menu, MouseButtonEventArgs e, bool isOptional)
        {
            if (!(ItemsControl.ContainerFromElement(menu, e.OriginalSource as DependencyObject) is ListBoxItem item))
                return;

            var index = menu.ItemContainerGenerator.IndexFromContainer(item);
            if (index >= 0 && DataContext is INavigationChanged navigation)
                navigation.SelectionChanged(index, isOptional);
        }
    }
}
