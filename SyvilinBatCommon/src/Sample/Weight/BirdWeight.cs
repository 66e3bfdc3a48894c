using System;
using Syvilin.Bat.Common.Sample.Base;

namespace Syvilin.Bat.Common.Sample.Weight
{
    /// <summary>
    /// Weight of one bird saved by a scale; the weight is the sample's Value.
    /// </summary>
    public class BirdWeight : TimeStampedSample
    {
        /// <summary>
        /// For serializers (WCF sends bird weights to the collector's GUI).
        /// </summary>
        public BirdWeight()
        {
        }

        public BirdWeight(double weight, DateTimeOffset timeStamp)
        {
            this.Value = weight;
            this.TimeStamp = timeStamp;
        }

        public Sex Sex { get; set; }

        public override string ToString() => $"{this.SensorUid} {this.TimeStamp:o} {this.Sex} {this.Value}";
    }
}
