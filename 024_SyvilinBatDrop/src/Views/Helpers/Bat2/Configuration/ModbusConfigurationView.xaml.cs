/*
 * Modbus configuration user control; the code-behind only initializes the components declared in
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for ModbusConfigurationView.xaml
    /// </summary>
    public partial class ModbusConfigurationView : UserControl
    {
        public ModbusConfigurationView()
        {
            InitializeComponent();
        }
    }
}
