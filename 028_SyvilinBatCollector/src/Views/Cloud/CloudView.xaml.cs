using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Cloud
{
    public partial class CloudView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public CloudView()
        {
            InitializeComponent();
        }
    }
}
