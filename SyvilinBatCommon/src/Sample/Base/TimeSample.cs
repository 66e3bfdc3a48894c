using System;
using System.Runtime.Serialization;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Bat.Common.Sample.Weight;

namespace Syvilin.Bat.Common.Sample.Base
{
    /// <summary>
    /// Base of everything a device reports: which sensor it came from and when. The kinds a scale reports are its
    /// known types, so a callback taking a TimeSample carries them.
    /// </summary>
    [KnownType(typeof(StatisticSample))]
    [KnownType(typeof(WeighingInfoSample))]
    [KnownType(typeof(BirdWeight))]
    public class TimeSample
    {
        public string SensorUid { get; set; }

        public DateTimeOffset TimeStamp { get; set; }
    }
}
