/*
 * Maps a weighing status to a resource brush. A Brush key is chosen first, and every path,
 * including the fallback, then resolves that key through BrushResolver, so callers always get the
 * resolved resource.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Syvilin.Bat.Drop.Repository.Models.Enums;
using Syvilin.Wpf.Resources.Dictionaries;

namespace Syvilin.Bat.Drop.Converters;

public class WeighingStateToBrushConverter : IValueConverter
{
    #region IValueConverter

    /// <inheritdoc />
    public object Convert(object? value, Type targetType, object parameter, CultureInfo culture)
    {
        Brush brush = Brush.Default;
        // The value is matched through its string form, so a WeighingStatus, its name or its
        // numeric text are all accepted. Null or unparseable text falls back to the default brush.
        if (value is null || !Enum.TryParse(value.ToString(), out WeighingStatus weighingState))
            return BrushResolver.GetBrushFromResources(brush);

        // Finished and Unrealized share the positive brush, Manual gets its own brush, and any
        // other status stays default.
        brush = weighingState switch
        {
            WeighingStatus.Manual => Brush.ManualAllowed,
            WeighingStatus.Finished => Brush.Positive,
            WeighingStatus.Unrealized => Brush.Positive,
            _ => Brush.Default
        };

        return BrushResolver.GetBrushFromResources(brush);
    }

    /// <inheritdoc />
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotImplementedException();

    #endregion
}
