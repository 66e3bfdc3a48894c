namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;
/// <summary>
/// Interaction logic for ModbusView.xaml
/// </summary>
public partial class ModbusView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ModbusView"/> class.
    /// </summary>
    public ModbusView()
    {
        // Creates the controls and bindings declared in ModbusView.xaml.
        this.InitializeComponent();
    }
}
