using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views
{
    public partial class EmptyView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
