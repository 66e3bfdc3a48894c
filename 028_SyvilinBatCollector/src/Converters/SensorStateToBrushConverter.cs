using System;
using System.Globalization;
using System.Windows.Data;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Wpf.Resources.Dictionaries;

namespace Syvilin.Bat.Collector.Converters
{
    /// <summary>
    /// Represent a converter which converts multiple values from UI to <see cref="Brush"/>.
    /// </summary>
    public class SensorStateToBrushConverter : IValueConverter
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
            // Green is used both for unreadable input and for any state other than Inactive,
            // including All.
            Brush brush = Brush.Green; //set some default value if conversion fails
            SensorState state;
            // Enum.TryParse accepts a name or a numeric string, so an enum value, its name, or a
            // number all parse.
            if (value == null || Enum.TryParse(value.ToString(), out state) == false)
            {
                return BrushResolver.GetBrushFromResources(brush);
            }

            switch (state)
            {
                // Only Inactive is shown differently; every other state, including All, is shown
                // green.
                case SensorState.Inactive:
                    brush = Brush.Orange;
                    break;
                case SensorState.Active:
                    brush = Brush.Green;
                    break;
                default:
                    brush = Brush.Green;
                    break;
            }

            return BrushResolver.GetBrushFromResources(brush);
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
