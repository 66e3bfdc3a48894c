using System;

namespace Syvilin.Bat.Common.Sample.Base
{
    /// <summary>
    /// Base of everything a device reports: which sensor it came from and when.
    /// </summary>
    public class TimeSample
    {
        public string SensorUid { get; set; }

        public DateTimeOffset TimeStamp { get; set; }
    }
}
