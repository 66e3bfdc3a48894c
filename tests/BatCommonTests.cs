using System;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat.Common.Units.Conversion;
using Xunit;

namespace Syvilin.Tests
{
    public class BatCommonTests
    {
        /// <summary>
        /// The tolerance is relative: about 4.5e-7 for 453592.37. An expected 0 would need an exact
        /// match.
        /// </summary>
        private static double Tolerance(double expected) => Math.Abs(expected) * 1e-12;

        /// <summary>
        /// Each row is checked in both directions. Pound and PoundOz share one scale, so 3 pounds
        /// stay 3.
        /// </summary>
        [Theory]
        [InlineData(1500.0, WeightUnits.Gram, WeightUnits.Kilogram, 1.5)]
        [InlineData(453.59237, WeightUnits.Gram, WeightUnits.Pound, 1.0)]
        [InlineData(453.59237, WeightUnits.Gram, WeightUnits.PoundOz, 1.0)]
        [InlineData(28.349523125, WeightUnits.Gram, WeightUnits.Ounce, 1.0)]
        [InlineData(2.5, WeightUnits.Gram, WeightUnits.Milligrams, 2500.0)]
        [InlineData(1.0, WeightUnits.Kilogram, WeightUnits.Pound, 2.2046226218487757)]
        [InlineData(0.45359237, WeightUnits.Kilogram, WeightUnits.PoundOz, 1.0)]
        [InlineData(0.028349523125, WeightUnits.Kilogram, WeightUnits.Ounce, 1.0)]
        [InlineData(1.0, WeightUnits.Kilogram, WeightUnits.Milligrams, 1e6)]
        [InlineData(3.0, WeightUnits.Pound, WeightUnits.PoundOz, 3.0)]
        [InlineData(2.0, WeightUnits.Pound, WeightUnits.Ounce, 32.0)]
        [InlineData(1.0, WeightUnits.Pound, WeightUnits.Milligrams, 453592.37)]
        [InlineData(1.0, WeightUnits.PoundOz, WeightUnits.Ounce, 16.0)]
        [InlineData(1.0, WeightUnits.PoundOz, WeightUnits.Milligrams, 453592.37)]
        [InlineData(1.0, WeightUnits.Ounce, WeightUnits.Milligrams, 28349.523125)]
        public void ConvertWeightConvertsEachPairOfUnitsBothWays(double value, WeightUnits from, WeightUnits to, double expected)
        {
            Assert.Equal(expected, ConvertWeight.Convert(value, from, to), Tolerance(expected));
            Assert.Equal(value, ConvertWeight.Convert(expected, to, from), Tolerance(value));
        }

        // 026 truncates or rounds converted grams to int, and 037 cuts kilograms at three
        // decimals, so exact decimal conversions must give the nearest double, not one just below.
        [Theory]
        [InlineData(2.1, WeightUnits.Kilogram, WeightUnits.gram, 2100.0)]
        [InlineData(0.05, WeightUnits.kg, WeightUnits.gram, 50.0)]
        [InlineData(9.0, WeightUnits.g, WeightUnits.KILOGRAM, 0.009)]
        [InlineData(2500.0, WeightUnits.Milligrams, WeightUnits.G, 2.5)]
        [InlineData(1.0, WeightUnits.POUND, WeightUnits.Kilograms, 0.45359237)]
        [InlineData(0.1, WeightUnits.KG, WeightUnits.Kilogram, 0.1)]
        public void ConvertWeightIsExactForDecimalSteps(double value, WeightUnits from, WeightUnits to, double expected)
        {
            // No tolerance here: the result must equal the nearest double exactly.
            Assert.Equal(expected, ConvertWeight.Convert(value, from, to));
        }

        [Theory]
        [InlineData("Gram", "Grams", "G", "g", "gram", "GRAM")]
        [InlineData("Kilogram", "Kilograms", "KG", "Kg", "kg", "KILOGRAM")]
        [InlineData("Pound", "Pounds", "POUND")]
        public void WeightUnitSpellingsParseToOneUnit(string primary, params string[] spellings)
        {
            // Enum.Parse without ignoreCase is case-sensitive, so every spelling has to be its own
            // member with the same value as the primary one.
            var unit = (WeightUnits)Enum.Parse(typeof(WeightUnits), primary);
            foreach (var spelling in spellings)
                Assert.Equal(unit, (WeightUnits)Enum.Parse(typeof(WeightUnits), spelling));
        }

        [Fact]
        public void PercentCastsToAndFromPercentagePoints()
        {
            Assert.Equal(40.0, (double)(Percent)40.0);
            // 99 goes from ushort to double to Percent and back unchanged, so Percent holds
            // percentage points, not a fraction.
            Assert.Equal((ushort)99, (ushort)(double)(Percent)(double)(ushort)99);
        }

        [Fact]
        public void PercentOrdersAgainstPercentAndNumbersButNotNull()
        {
            var ten = (Percent)10.0;
            Percent none = null;

            Assert.True((Percent)5.0 < ten);
            Assert.True((Percent)50.0 > ten);
            Assert.False(ten < (Percent)10.0);
            Assert.True(ten > (ushort)9);
            // Comparisons with numbers are strict: 10 percent is not greater than 10.
            Assert.False(ten > (ushort)10);
            Assert.True(ten < (ushort)11);
            // A null Percent compares false either way instead of throwing.
            Assert.False(none < ten);
            Assert.False(none > (ushort)0);
        }

        [Fact]
        public void PercentEqualityIsByValueAndNullIsEqualOnlyToNull()
        {
            Percent none = null;

            Assert.True((Percent)3.0 == (Percent)3.0);
            Assert.False((Percent)3.0 != (Percent)3.0);
            Assert.True((Percent)3.0 != (Percent)4.0);
            // Null equals only null, and 0 percent is not null.
            Assert.True(none == null);
            Assert.False((Percent)0.0 == null);
        }

        [Fact]
        public void PercentShowsItsValue()
        {
            // The text matches double.ToString in the current culture, so the decimal separator
            // follows the culture.
            Assert.Equal(12.5.ToString(), ((Percent)12.5).ToString());
        }
    }
}
