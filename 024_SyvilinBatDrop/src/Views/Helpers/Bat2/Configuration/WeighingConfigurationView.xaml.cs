/*
 * Weighing configuration user control whose code-behind only loads the components declared in its
 * XAML.
 */
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for WeighingConfigurationView.xaml
    /// </summary>
    public partial class WeighingConfigurationView : UserControl
    {
        public WeighingConfigurationView()
        {
            InitializeComponent();
        }
    }
}
