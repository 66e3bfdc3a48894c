using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Sensor
{
    public partial class SensorDetailView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public SensorDetailView()
        {
            InitializeComponent();
        }
    }
}
