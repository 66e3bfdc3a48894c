namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect;
/// <summary>
/// Interaction logic for Bat2ConnectTemplateView.xaml
/// </summary>
public partial class Bat2ConnectTemplateView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Bat2ConnectTemplateView"/> class.
    /// </summary>
    public Bat2ConnectTemplateView()
    {
        // Creates the controls declared in Bat2ConnectTemplateView.xaml and their bindings.
        this.InitializeComponent();
    }
}
