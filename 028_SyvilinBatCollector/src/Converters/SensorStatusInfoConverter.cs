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
    public class SensorStatusInfoConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target..
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produce. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the activity state first and the connection state second.
            SensorState stateValue;
            SensorConnection connectionValue;
            // A null entry inside the array throws on ToString before TryParse is reached.
            if (values == null || values.Count() != 2 ||
                Enum.TryParse(values[0].ToString(), out stateValue) == false ||
                Enum.TryParse(values[1].ToString(), out connectionValue) == false)
            {
                return String.Empty;
            }

            // Any state other than Active, including All, is labelled inactive.
            var stateString = Resources.StateInactive;
            if (stateValue == SensorState.Active)
            {
                stateString = Resources.StateActive;
            }

            // Connection All, or a number outside the named values, yields an empty string even
            // though the state parsed.
            switch (connectionValue)
            {
                case SensorConnection.Inactive:
                    // The text is the state label, one space, then the connection label.
                    return stateString + " " + Resources.AndDisconnected;
                case SensorConnection.Connected:
                    return stateString + " " + Resources.AndConnected;
            }

            return String.Empty;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetTypes">The types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
