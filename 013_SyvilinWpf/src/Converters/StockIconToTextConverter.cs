using System;
using System.Globalization;
using System.Windows.Data;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Wpf.Converters
{
    /// <summary>
    /// Turns a StockIcon into its glyph text (IconResolver); used by IconFont's default style.
    /// </summary>
    public class StockIconToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is StockIcon icon ? IconResolver.GetTextFromIconFont(icon) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
