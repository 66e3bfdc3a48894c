using System;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat.Common.Sample.Weight
{
    /// <summary>
    /// Reports when the current weighing started and the unit its results are in.
    /// </summary>
    public class WeighingInfoSample : TimeSample
    {
        public DateTimeOffset Start { get; set; }

        public WeightUnits Unit { get; set; }
    }
}
