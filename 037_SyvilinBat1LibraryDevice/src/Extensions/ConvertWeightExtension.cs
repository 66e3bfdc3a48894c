/*
 * Converts weights and gives their limits for Gram, Pound and Kilogram. Grams are whole numbers,
 * and the other units carry three decimals, so each conversion scales by 1000. WeightToInt and
 * IntToWeight move between a double weight and an integer of grams or thousandths.
 * MoveDecimalPoint only shifts the point between grams and the other units. MinWeight and
 * MaxWeight give the range a unit allows for a capacity.
 */
using System;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat1.Library.Device.Extensions
{
    public static class ConvertWeightExtension
    {
        private const int MinimumWeightInGrams = 1;
        private const double MinimumWeightNonGrams = 0.001;
        private const double ConvertRatioToGrams = 1000;
        private const double ConvertRatioFromGrams = 0.001;

        public static double MinWeight(this WeightUnits units)
        {
            switch (units)
            {
                case WeightUnits.Gram:
                    return MinimumWeightInGrams;

                case WeightUnits.Pound:
                case WeightUnits.Kilogram:
                    return MinimumWeightNonGrams;
            }
            // Any unit not listed above falls back to the non-gram minimum of 0.001.
            return MinimumWeightNonGrams;
        }

        public static double MaxWeight(this WeightUnits units, WeighingCapacity weighingCapacity)
        {
            switch (units)
            {
                case WeightUnits.Gram:
                    return weighingCapacity == WeighingCapacity.Low ? 30000 : 50000;
                case WeightUnits.Pound:
                    return weighingCapacity == WeighingCapacity.Low ? 60 : 99.999;
                case WeightUnits.Kilogram:
                    return weighingCapacity == WeighingCapacity.Low ? 30 : 50;
            }
            // Any unit not listed above gets the pound limits.
            return weighingCapacity == WeighingCapacity.Low ? 60 : 99.999;
        }

        public static float MoveDecimalPoint(this float weight, WeightUnits oldUnits, WeightUnits newUnits)
        {
            if (oldUnits == WeightUnits.Gram)
            {
                if (newUnits == WeightUnits.Pound || newUnits == WeightUnits.Kilogram)
                {
                    return (float)(weight * ConvertRatioFromGrams);
                }
            }
            else
            {
                if (newUnits == WeightUnits.Gram)
                {
                    return (float)(weight * ConvertRatioToGrams);
                }
            }
            // Pound to kilogram, kilogram to pound and gram to gram all return the number
            // unchanged; only a gram change moves the point, e.g. 1500 g gives 1.5.
            return weight;
        }

        public static double IntToWeight(this int value, WeightUnits units)
        {
            // A non-gram int is read as thousandths, e.g. 1500 gives 1.5.
            return units == WeightUnits.Gram ? value : value * ConvertRatioFromGrams;
        }

        public static int WeightToInt(this double weight, WeightUnits units)
        {
            if (units != WeightUnits.Gram)
            {
                weight *= ConvertRatioToGrams;
            }
            // Math.Round here rounds halves to even, so 2.5 g gives 2 and 3.5 g gives 4; 1.2346 kg
            // becomes 1234.6 and then 1235.
            return (int)Math.Round(weight, 0);
        }
    }
}
