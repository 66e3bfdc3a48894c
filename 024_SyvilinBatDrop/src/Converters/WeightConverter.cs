/*
 * Converts weights held in kilograms to the display unit from the general settings, and back again
 * for two-way bindings. The unit is read once in the constructor and kept in a read-only field, so
 * each converter instance keeps the unit it was created with. Convert can round the result and can
 * prefix positive values with a plus sign. It returns a string in that case and a double
 * otherwise.
 */
using Bat2.Module.Model.Enums;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Common.Units.Conversion;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Settings;

namespace Syvilin.Bat.Drop.Converters;

public class WeightConverter : IValueConverter
{
    #region Constants

    /// <summary>
    /// The converter parameter is compared with this text using exact, case-sensitive string
    /// equality.
    /// </summary>
    private const string AlwaysShowSignParameter = "showSign";

    #endregion

    #region Read-Only Fields

    private readonly WeightUnits unit;

    #endregion

    #region Constructor

    public WeightConverter()
    {
        // In design mode the settings are not read, and grams are used.
        if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
        {
            unit = WeightUnits.G;
            return;
        }

        // Missing settings or a null DisplayUnits fall back to grams.
        unit = SettingsManager.GetGeneralSettings()?.DisplayUnits is { } displayUnits
            ? displayUnits.MapTo()
            : WeightUnits.G;
    }

    #endregion

    #region Properties

    /// <summary>Gets or sets a value indicating whether round result.</summary>
    /// <value><c>true</c> if round result; otherwise, <c>false</c>.</value>
    public bool RoundResult { get; set; }

    #endregion

    #region IValueConverter Implementation

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // double.TryParse here uses the current thread culture, not the culture argument. Null or
        // non-numeric input returns null.
        if (value is null || !double.TryParse(value.ToString(), out var givenWeight))
            return null;

        var weight = ConvertWeight.Convert(givenWeight, WeightUnits.KG, unit);

        // Rounding uses three decimals with Math.Round's default to-even midpoint rule, so a
        // converted 0.12345 becomes 0.123.
        if (RoundResult)
            weight = Math.Round(weight, RoundDecimals);

        // Zero and negative weights never get a sign and stay numeric.
        return weight > 0 && parameter is not null && parameter.ToString() == AlwaysShowSignParameter
            ? $"+{weight}"
            : weight;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Unparseable input is returned unchanged rather than converted.
        if (value is null || !double.TryParse(value.ToString(), out var weight))
            return value;

        return ConvertWeight.Convert(weight, unit, WeightUnits.KG);
    }

    #endregion

    #region constants

    private const int RoundDecimals = 3;

    #endregion
}
