namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;
/// <summary>
/// Interaction logic for GrowthCurvesView.xaml
/// </summary>
public partial class GrowthCurvesView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GrowthCurvesView"/> class.
    /// </summary>
    public GrowthCurvesView()
    {
        // Creates the controls and bindings declared in GrowthCurvesView.xaml.
        this.InitializeComponent();
    }
}
