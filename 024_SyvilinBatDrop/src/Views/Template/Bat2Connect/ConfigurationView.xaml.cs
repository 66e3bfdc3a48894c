namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect;
/// <summary>
/// Interaction logic for ConfigurationView.xaml
/// </summary>
public partial class ConfigurationView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationView"/> class.
    /// </summary>
    public ConfigurationView()
    {
        // Creates the controls and bindings declared in ConfigurationView.xaml.
        this.InitializeComponent();
    }
}
