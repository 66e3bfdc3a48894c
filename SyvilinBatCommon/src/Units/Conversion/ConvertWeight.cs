using System;

namespace Syvilin.Bat.Common.Units.Conversion
{
    public static class ConvertWeight
    {
        /// <summary>
        /// Exact sizes in micrograms (1 lb = 453.59237 g, 1 oz = 1/16 lb), so every factor is an
        /// exact double and decimal steps such as 1234 g to 1.234 kg come out as the nearest double.
        /// </summary>
        private const double MicrogramsPerMilligram = 1e3;
        private const double MicrogramsPerGram = 1e6;
        private const double MicrogramsPerKilogram = 1e9;
        private const double MicrogramsPerPound = 453592370;
        private const double MicrogramsPerOunce = MicrogramsPerPound / 16;

        /// <summary>
        /// Converts a weight between units without rounding; the same unit returns the weight
        /// unchanged.
        /// </summary>
        public static double Convert(double weight, WeightUnits from, WeightUnits to)
        {
            if (from == to)
                return weight;

            return weight * MicrogramsIn(from) / MicrogramsIn(to);
        }

        private static double MicrogramsIn(WeightUnits unit)
        {
            switch (unit)
            {
                case WeightUnits.Gram:
                    return MicrogramsPerGram;
                case WeightUnits.Kilogram:
                    return MicrogramsPerKilogram;
                case WeightUnits.Pound:
                case WeightUnits.PoundOz:
                    return MicrogramsPerPound;
                case WeightUnits.Ounce:
                    return MicrogramsPerOunce;
                case WeightUnits.Milligrams:
                    return MicrogramsPerMilligram;
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
            }
        }
    }
}
