/*
 * GSM configuration user control whose code-behind does nothing beyond initializing the components
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for GsmConfigurationView.xaml
    /// </summary>
    public partial class GsmConfigurationView : UserControl
    {
        public GsmConfigurationView()
        {
            InitializeComponent();
        }
    }
}
