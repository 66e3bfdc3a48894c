using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Home
{
    public partial class HomeBarMenuView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public HomeBarMenuView()
        {
            InitializeComponent();
        }
    }
}
