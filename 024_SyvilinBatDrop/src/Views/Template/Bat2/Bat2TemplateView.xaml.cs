namespace Syvilin.Bat.Drop.Views.Template.Bat2;
/// <summary>
/// Interaction logic for Bat2TemplateView.xaml
/// </summary>
public partial class Bat2TemplateView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Bat2TemplateView"/> class.
    /// </summary>
    public Bat2TemplateView()
    {
        // Builds the visual tree declared in Bat2TemplateView.xaml.
        this.InitializeComponent();
    }
}
