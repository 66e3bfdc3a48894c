namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;
/// <summary>
/// Interaction logic for EthernetView.xaml
/// </summary>
public partial class EthernetView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EthernetView"/> class.
    /// </summary>
    public EthernetView()
    {
        // Creates the controls and bindings declared in EthernetView.xaml.
        this.InitializeComponent();
    }
}
