using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Home
{
    public partial class HomeView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
