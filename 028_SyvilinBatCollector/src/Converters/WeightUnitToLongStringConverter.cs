using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Converters
{
    /// <summary>
    /// Represent a converter which converts multiple values from UI to <see cref="string"/>.
    /// </summary>
    public class WeightUnitToLongStringConverter : IValueConverter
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
            // This parses the Common Units WeightUnits enum, not the local WeightUnit enum with
            // Pound.
            WeightUnits units;
            if (value == null || Enum.TryParse(value.ToString(), out units) == false)
            {
                return String.Empty;
            }

            // Only these three units have labels; any other parsed value gives an empty string.
            switch (units)
            {
                case WeightUnits.Gram:
                    return Resources.Grams;
                case WeightUnits.PoundOz:
                    // PoundOz is shown with the pounds label only.
                    return Resources.Pounds;
                case WeightUnits.Kilogram:
                    return Resources.kilograms;
            }

            return String.Empty;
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
