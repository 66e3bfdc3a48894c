using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.Properties;

namespace Syvilin.Bat.Collector.Converters
{
    /// <summary>
    /// Represent a converter which converts multiple values from UI to <see cref="string"/>.
    /// </summary>
    public class SensorTypeFilterToStringConverter : IValueConverter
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
            // An enum value, its name, or its number all parse; null or anything unparsable gives
            // an empty label.
            SensorType type;
            if (value == null || Enum.TryParse(value.ToString(), out type) == false)
            {
                return String.Empty;
            }

            // All has its own label, so the "all devices" filter entry shows text of its own.
            switch (type)
            {
                case SensorType.Bat2:
                    return Resources.DevicesBat2;
                case SensorType.Thermometer:
                    return Resources.DevicesThermometer;
                case SensorType.Hydrometer:
                    return Resources.DevicesHydrometers;
                case SensorType.Co2:
                    return Resources.DevicesCo2;
                case SensorType.All:
                    return Resources.DevicesAll;
            }

            // A numeric value outside the named members parses successfully but has no case, so it
            // falls through to an empty string.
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
