using System;
using System.Globalization;
using System.Windows.Data;
using Syvilin.Bat.Common;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.Converters
{
    /// <summary>
    /// Represent a converter which converts multiple values from UI to <see cref="string"/>.
    /// </summary>
    public class SexToStockIconConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unparsable or missing input shows the same icon as a sex without a specific icon.
            Sex sex;
            if (value == null || Enum.TryParse(value.ToString(), out sex) == false)
            {
                return StockIcon.CircularStar;
            }

            // Only Female and Male have their own icons; every other Sex value gets the star.
            switch (sex)
            {
                case Sex.Female:
                    return StockIcon.PinkHeart;
                case Sex.Male:
                    return StockIcon.BlueDiamond;
            }

            return StockIcon.CircularStar;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
