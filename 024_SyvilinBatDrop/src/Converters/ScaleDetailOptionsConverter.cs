/*
 * Supplies the list of ScalePreview values a binding can offer for a scale. The full set comes
 * from Enum.GetValues, and one entry is dropped only when the bound value is the Bat2Wifi hardware
 * version. Any other value, including null, yields the full list.
 */
using Bat2.Module.Model.Enums;
using iTin.Core;
using System;
using System.Globalization;
using System.Windows.Data;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Converters;

public class ScaleDetailOptionsConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
    {
        var preview = (ScalePreview[])Enum.GetValues(typeof(ScalePreview));

        if (value is HardwareVersion hardwareVersion)
        {
            // For Bat2Wifi, the third entry returned by Enum.GetValues is removed, and the result
            // is assigned back over the full array.
            if (hardwareVersion == HardwareVersion.Bat2Wifi)
                preview = preview.RemoveAt(2);
        }

        return preview;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotImplementedException();
}
