namespace Syvilin.Bat.Drop.Views.Template.Bat2;
/// <summary>
/// Interaction logic for TemplateSettingsView.xaml
/// </summary>
public partial class TemplateSettingsView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TemplateSettingsView"/> class.
    /// </summary>
    public TemplateSettingsView()
    {
        // Builds the visual tree declared in TemplateSettingsView.xaml.
        this.InitializeComponent();
    }
}
