namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;

/// <summary>
/// Interaction logic for AlgorithmView.xaml
/// </summary>
public partial class AlgorithmView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AlgorithmView"/> class.
    /// Set unit for input box.
    /// </summary>
    public AlgorithmView()
    {
        // Define string for displaing unit.
        this.InitializeComponent();
        // Falls back to kilograms when general settings are unavailable.
        var unit = Syvilin.Bat.Drop.Settings.SettingsManager.GetGeneralSettings()?.DisplayUnits ?? global::Bat2.Module.Model.Enums.Unit.Kg;

        this.calibrationValue.UnitString = (unit == global::Bat2.Module.Model.Enums.Unit.Kg)
            ? Properties.Resources.Kg : Properties.Resources.Lb;

        // Same range in either unit: 0.1 kg is about 0.22 lb.
        this.calibrationValue.Minimum = (unit == global::Bat2.Module.Model.Enums.Unit.Kg)
            ? 0.1 : 0.22;

        // 30 kg converts to about 66.139 lb.
        this.calibrationValue.Maximum = (unit == global::Bat2.Module.Model.Enums.Unit.Kg)
            ? 30.0 : 66.139;

        this.calibrationValue.Step = 0.1;
    }
}
