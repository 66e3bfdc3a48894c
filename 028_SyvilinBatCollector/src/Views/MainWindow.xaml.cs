using System.Windows;
using MahApps.Metro.Controls;
using Syvilin.Bat.Collector.ViewModels;

namespace Syvilin.Bat.Collector.Views
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once the window shows, the login dialog can be shown on it.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MainWindowViewModel)?.RegisterDialogCoordinator();
        }
    }
}
