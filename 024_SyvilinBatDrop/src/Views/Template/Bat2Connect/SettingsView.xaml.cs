namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect;
/// <summary>
/// Interaction logic for SettingsView.xaml
/// </summary>
public partial class SettingsView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsView"/> class.
    /// </summary>
    public SettingsView()
    {
        // Creates the controls and bindings declared in SettingsView.xaml.
        this.InitializeComponent();
    }
}
