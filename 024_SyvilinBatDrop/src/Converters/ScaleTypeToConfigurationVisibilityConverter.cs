/*
 * Decides whether a configuration section is visible by comparing the bound scale hardware version
 * with the view's hardware version, which is passed as the converter parameter. A Bat2 view
 * accepts Bat2, Bat2Db8 and Bat2Wifi scales, and a Bat1 view accepts Bat1 and Bat1Db4. Every other
 * combination collapses the section.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Converters;

public class ScaleTypeToConfigurationVisibilityConverter : IValueConverter
{
    #region IValueConverter

    /// <inheritdoc />
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A null or non-HardwareVersion value or parameter collapses the section instead of
        // throwing. This includes a parameter written in XAML as plain text rather than as the
        // enum value.
        if (value is not HardwareVersion scaleVersion
            || parameter is not HardwareVersion viewVersion)
            return Visibility.Collapsed;

        if (viewVersion == HardwareVersion.Bat2)
        {
            if (scaleVersion is HardwareVersion.Bat2 or HardwareVersion.Bat2Db8 or HardwareVersion.Bat2Wifi)
                return Visibility.Visible;
        }

        if (viewVersion == HardwareVersion.Bat1)
        {
            if (scaleVersion is HardwareVersion.Bat1 or HardwareVersion.Bat1Db4)
                return Visibility.Visible;
        }

        // Reached for mismatched pairs, for example a Bat1 scale under a Bat2 view, and for view
        // versions other than Bat1 or Bat2.
        return Visibility.Collapsed;
    }

    /// <inheritdoc />
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotImplementedException();

    #endregion
}
