using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Syvilin.Bat.Collector.Models;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Wpf.Resources.Dictionaries;

namespace Syvilin.Bat.Collector.Converters
{
    /// <summary>
    /// Represent a converter which converts multiple values from UI to <see cref="Brush"/>.
    /// </summary>
    public class CheckSampleInRangeToBrushConverter : IMultiValueConverter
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
            // Black means the range could not be checked: wrong count, types that do not match, or
            // a missing bound.
            Brush result = Brush.Black; //set some default value if conversion fails
            // Expects exactly three bindings in this order: the sample, the low bound and the high
            // bound.
            if (values == null || values.Count() != 3)
            {
                return BrushResolver.GetBrushFromResources(result);
            }

            //confirm types at first
            StatisticSample sample = values[0] as StatisticSample;
            // The statistic check comes first because a StatisticSample would also pass the
            // TimeStampedSample casts below and would then be compared only by Value.
            if (sample != null)
            {
                StatisticSample low = values[1] as StatisticSample;
                if (low != null)
                {
                    StatisticSample high = values[2] as StatisticSample;
                    if (high != null)
                    {
                        result = GetBrushforStatisticSample(sample, low, high);
                        return BrushResolver.GetBrushFromResources(result);
                    }
                }
            }

            // Reached when any of the three values is not a StatisticSample; all three must then
            // be timestamped samples or the result stays black.
            TimeStampedSample simpleSample = values[0] as TimeStampedSample;
            if (simpleSample != null)
            {
                TimeStampedSample low = values[1] as TimeStampedSample;
                if (low != null)
                {
                    TimeStampedSample high = values[2] as TimeStampedSample;
                    if (high != null)
                    {
                        result = GetBrushforSimpleSample(simpleSample, low, high);
                    }
                }
            }

            return BrushResolver.GetBrushFromResources(result);
        }

        /// <summary>
        /// Makes converting
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static Brush GetBrushforSimpleSample(TimeStampedSample sample, TimeStampedSample low, TimeStampedSample high)
        {
            // Both bounds are inclusive, for example with low 10 and high 20 both 10 and 20 are
            // green.
            if (sample.Value >= low.Value && sample.Value <= high.Value)
            {
                return Brush.Green;
            }

            return Brush.Orange;
        }

        /// <summary>
        /// Each sex value present on the sample must lie within the matching bounds, and the first
        /// value out of range gives orange.
        /// </summary>
        private static Brush GetBrushforStatisticSample(StatisticSample sample, StatisticSample low, StatisticSample high)
        {
            try
            {
                if (sample.FemaleValue.HasValue)
                {
                    // If the sample has a value but the bound does not, reading .Value throws; the
                    // catch turns that into black.
                    if (!IsValueInRange(sample.FemaleValue.Value, low.FemaleValue.Value, high.FemaleValue.Value))
                    {
                        return Brush.Orange;
                    }
                }

                if (sample.MaleValue.HasValue)
                {
                    if (!IsValueInRange(sample.MaleValue.Value, low.MaleValue.Value, high.MaleValue.Value))
                    {
                        return Brush.Orange;
                    }
                }

                if (sample.UndefinedValue.HasValue)
                {
                    if (!IsValueInRange(sample.UndefinedValue.Value, low.UndefinedValue.Value, high.UndefinedValue.Value))
                    {
                        return Brush.Orange;
                    }
                }
            }
            catch (Exception)
            {
                return Brush.Black;
            }

            return Brush.Green;
        }

        private static bool IsValueInRange(int value, int low, int high)
        {
            return (value >= low && value <= high);
        }
    }
}
