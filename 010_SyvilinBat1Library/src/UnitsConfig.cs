/*
 * Describes weighing units: range, unit, decimal places, division and its maximum, and weighing
 * capacity.
 */
namespace Syvilin.Bat1.Library
{
    using Syvilin.Bat.Common;
    using Syvilin.Bat.Common.Units;

    public struct UnitsConfig
    {
        public int Range;
        public WeightUnits Units;
        public int Decimals;
        public int MaxDivision;
        public double Division;
        public WeighingCapacity WeighingCapacity;
    }
}
