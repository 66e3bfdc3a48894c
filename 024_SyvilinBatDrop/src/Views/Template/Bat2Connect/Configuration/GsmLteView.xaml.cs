namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;
/// <summary>
/// Interaction logic for GsmLteView.xaml
/// </summary>
public partial class GsmLteView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GsmLteView"/> class.
    /// </summary>
    public GsmLteView()
    {
        // Creates the controls and bindings declared in GsmLteView.xaml.
        this.InitializeComponent();
    }
}
