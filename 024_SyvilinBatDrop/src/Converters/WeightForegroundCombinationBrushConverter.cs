/*
 * Picks the foreground brush for a daily statistic. The positive-module brush is used when both
 * female and male gain are zero or above; otherwise a default brush is used, which is resolved
 * once and cached statically.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Wpf.Resources.Dictionaries;

namespace Syvilin.Bat.Drop.Converters;

public class WeightForegroundCombinationBrushConverter : IValueConverter
{
    #region Read-Only Fields

    /// <summary>
    ///     converter must return for default value
    /// </summary>
    private static readonly object DefaultBrush = BrushResolver.GetBrushFromResources(Brush.Default);

    #endregion

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The property pattern also fails when FemaleStatistic or MaleStatistic is null, so those
        // statistics and any non-DailyStatistic value get the default brush. A gain of exactly 0
        // is still highlighted.
        if (value is not null
            and DailyStatistic { FemaleStatistic.Gain: >= 0, MaleStatistic.Gain: >= 0 })
            return BrushResolver.GetBrushFromResources(Brush.PositiveModule); // Highlight
        
        return DefaultBrush;
    }
    
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotImplementedException();
}
