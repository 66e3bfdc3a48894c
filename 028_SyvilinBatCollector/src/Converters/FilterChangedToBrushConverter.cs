using System;
using System.Linq;
using System.Windows.Data;
using Syvilin.Wpf.Resources.Dictionaries;

namespace Syvilin.Bat.Collector.Converters
{
    /// <summary>
    /// Represent a converter which converts multiple values from UI to <see cref="Brush"/>.
    /// </summary>
    public class FilterChangedToBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produce. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Black when the inputs cannot be read, and also when neither filter flag is set.
            Brush result = Brush.Black; //set some default value if conversion fails
            if (values == null || values.Count() != 3)
            {
                return BrushResolver.GetBrushFromResources(result);
            }
            bool showStandard, showReproCheck;
            // values[0] is never read; only the second and third bindings are parsed as booleans.
            // A null entry would throw on ToString.
            if (Boolean.TryParse(values[1].ToString(), out showStandard) == false ||
                Boolean.TryParse(values[2].ToString(), out showReproCheck) == false)
            {
                return BrushResolver.GetBrushFromResources(result);
            }

            // The ReproCheck flag takes priority, so when both flags are true the result is green.
            if (showReproCheck)
            {
                result = Brush.Green;
            }
            else if (showStandard)
            {
                result = Brush.Primary;
            }

            return BrushResolver.GetBrushFromResources(result);
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
