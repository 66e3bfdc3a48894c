/*
 * Turns weights and one-decimal statistics into display strings. Grams show as whole numbers and
 * other units show with three decimals. The Cut method truncates, while the Round methods round.
 */
using System;
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat1.Library.Device.Helpers
{
    public static class DisplayFormat
    {
        public static string CutWeight(float weight, WeightUnits units)
        {
            if (units == WeightUnits.Gram)
            {
                int intPart = (int)weight;
                return intPart.ToString("N0");
            }

            const double precision = 1000;
            // Scales through decimal and then truncates toward zero, e.g. 1.2349 becomes 1234 and
            // is shown as 1.234.
            int intValue = (int)((decimal)weight * (decimal)precision);
            double cutValue = (double)intValue / precision;
            return cutValue.ToString("N3");
        }

        public static string RoundWeight(double weight, WeightUnits units)
        {
            return units == WeightUnits.Gram ? ((int)Math.Round(weight, 0)).ToString("N0") : Math.Round(weight, 3).ToString("N3");
        }

        public static string Cv(float cv)
        {
            // Rounds to one decimal first, so the multiply-and-truncate step only removes binary
            // residue, e.g. 12.36 gives 12.4.
            double value = Math.Round(cv, 1) * 10;
            var cutValue = (int)(value) / 10.0;
            return cutValue.ToString("N1");
        }

        public static string Uniformity(float uniformity)
        {
            return Cv(uniformity);
        }

        public static string RoundNumber(float? number)
        {
            return number.HasValue ? Cv(number.Value) : string.Empty;
        }
    }
}
