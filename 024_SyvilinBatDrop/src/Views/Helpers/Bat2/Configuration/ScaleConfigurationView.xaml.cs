/*
 * Scale configuration view that, on load, sets its automatic gain switch from the bound scale
 * settings.
 */
using System.Windows;
using System.Windows.Controls;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Views.Helpers.Bat2.Configuration
{
    /// <summary>
    /// Interaction logic for ScaleConfigurationView.xaml
    /// </summary>
    public partial class ScaleConfigurationView : UserControl
    {
        public ScaleConfigurationView()
        {
            InitializeComponent();

            Loaded += this.ScaleConfigurationView_Loaded;
        }

        private void ScaleConfigurationView_Loaded(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not a Bat2ConfigurationViewModel, for example still null at
            // load, the switch keeps its XAML state.
            if (this.DataContext is Bat2ConfigurationViewModel context)
            {
                // The switch is on only for AutoMode.WithGain; every other mode turns it off.
                this.useAutomaticGain.IsOn = context.Scale.AutoMode == global::Bat2.Module.Model.Enums.AutoMode.WithGain;
            }
        }
    }
}
