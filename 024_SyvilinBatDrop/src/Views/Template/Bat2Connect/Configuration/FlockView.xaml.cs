/*
 * Sets up a flock view whose initialUndefined input shows kilograms or pounds, following the
 * display unit from general settings, and limits it to the same weight range in either unit.
 */
using Syvilin.Bat.Drop.Settings;
using System.Windows.Controls;
using Bat2.Module.Model.Enums;
using Syvilin.Bat.Drop.Properties;

namespace Syvilin.Bat.Drop.Views.Template.Bat2Connect.Configuration;

public partial class FlockView : UserControl
{
    public FlockView()
    {
        InitializeComponent();

        // Falls back to kilograms when no settings or unit are available.
        var unit = SettingsManager.GetGeneralSettings()?.DisplayUnits ?? Unit.Kg;

        initialUndefined.UnitString = unit == Unit.Kg ? Properties.Resources.Kg : Properties.Resources.Lb;

        // The pound bounds are the kilogram bounds times about 2.2046: 0.03 kg is 0.066 lb and 10
        // kg is 22.046 lb.
        initialUndefined.Minimum = unit == Unit.Kg ? 0.03 : 0.066;
        initialUndefined.Maximum = unit == Unit.Kg ? 10.0 : 22.046;
        initialUndefined.Step = 0.01;
    }
}
