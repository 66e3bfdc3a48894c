namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;

/// <summary>
/// Interaction logic for WeighingView.xaml
/// </summary>
public partial class WeighingView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WeighingView"/> class.
    /// Set unit for input box.
    /// </summary>
    public WeighingView()
    {
        // Define string for displaing unit.
        this.InitializeComponent();
        // Defaults to kilograms when general settings are unavailable.
        var unit = Syvilin.Bat.Drop.Settings.SettingsManager.GetGeneralSettings()?.DisplayUnits ?? global::Bat2.Module.Model.Enums.Unit.Kg;

        this.initialUndefined.UnitString = (unit == global::Bat2.Module.Model.Enums.Unit.Kg)
            ? Properties.Resources.Kg : Properties.Resources.Lb;

        // Range equals in both units: 0.03 kg is about 0.066 lb.
        this.initialUndefined.Minimum = (unit == global::Bat2.Module.Model.Enums.Unit.Kg)
            ? 0.03 : 0.066;

        // 10 kg converts to about 22.046 lb.
        this.initialUndefined.Maximum = (unit == global::Bat2.Module.Model.Enums.Unit.Kg)
            ? 10.0 : 22.046;

        this.initialUndefined.Step = 0.01;
    }
}
