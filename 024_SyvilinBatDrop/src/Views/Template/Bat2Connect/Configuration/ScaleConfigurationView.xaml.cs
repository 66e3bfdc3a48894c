namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;
/// <summary>
/// Interaction logic for ScaleConfigurationView.xaml
/// </summary>
public partial class ScaleConfigurationView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ScaleConfigurationView"/> class.
    /// </summary>
    public ScaleConfigurationView()
    {
        // Creates the controls and bindings declared in ScaleConfigurationView.xaml.
        this.InitializeComponent();
    }
}
