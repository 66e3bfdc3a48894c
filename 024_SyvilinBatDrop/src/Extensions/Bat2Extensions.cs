using Bat2.Module.Model.Enums;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Common.Units.Conversion;

namespace Syvilin.Bat.Drop.Extensions
{
    /// <summary>
    /// Converts between the BAT2 integer weight scale and display units.
    /// </summary>
    public static class Bat2Extensions
    {
        /// <summary>
        /// Converts the given value from internal BAT2 system scale to the given unit.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="unit">Target unit</param>
        /// <returns>Converted value</returns>
        public static double ConvertUnitsFromScale(this int value, Unit unit)
        {
            switch (unit)
            {
                // Metric values pass through unchanged, so the scale integer is the metric display
                // value.
                case Unit.Kg:
                    return value;

                case Unit.Lb:
                    // The scale value is divided by 1000 before being treated as milligrams;
                    // ConvertUnitsToScale reverses this by multiplying by 1000.
                    return ConvertWeight.Convert(value / 1000.0, WeightUnits.Milligrams, WeightUnits.Pounds);

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(unit));
            }
        }

        /// <summary>
        /// A module weight (ushort) converted like an int one.
        /// </summary>
        public static double ConvertUnitsFromScale(this ushort value, Unit unit) => ConvertUnitsFromScale((int)value, unit);

        /// <summary>
        /// Converts the given value from the given unit to the internal BAT2 system scale.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="unit">Source unit</param>
        /// <returns>Converted value</returns>
        public static int ConvertUnitsToScale(this double value, Unit unit)
        {
            switch (unit)
            {
                case Unit.Kg:
                    // The cast truncates toward zero, so 12.9 becomes 12.
                    return (int)value;

                case Unit.Lb:
                    // The cast truncates rather than rounds, so a metric-to-imperial round trip
                    // can lose one unit.
                    return (int)(ConvertWeight.Convert(value, WeightUnits.Pounds, WeightUnits.Milligrams) * 1000.0);

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(unit));
            }
        }
    }
}
