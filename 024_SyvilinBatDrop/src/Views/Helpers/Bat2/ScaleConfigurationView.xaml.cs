/*
 * Scale configuration control derived from ExtendedUserControl; its code-behind only initializes
 * the components declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2
{
    /// <summary>
    /// Interaction logic for ScaleConfigurationView.xaml
    /// </summary>
    public partial class ScaleConfigurationView : ExtendedUserControl
    {
        public ScaleConfigurationView()
        {
            InitializeComponent();
        }
    }
}
