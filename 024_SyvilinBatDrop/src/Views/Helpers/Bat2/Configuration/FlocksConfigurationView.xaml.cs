/*
 * Flocks configuration control, based on ExtendedUserControl, whose code-behind only initializes
 * the components from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for FlocksConfigurationView.xaml
    /// </summary>
    public partial class FlocksConfigurationView : ExtendedUserControl
    {
        public FlocksConfigurationView()
        {
            InitializeComponent();
        }
    }
}
