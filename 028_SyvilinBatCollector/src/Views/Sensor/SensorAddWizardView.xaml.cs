using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Sensor
{
    public partial class SensorAddWizardView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public SensorAddWizardView()
        {
            InitializeComponent();
        }
    }
}
