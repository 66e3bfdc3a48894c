using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Cloud
{
    public partial class ApplicationSettingsView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public ApplicationSettingsView()
        {
            InitializeComponent();
        }
    }
}
