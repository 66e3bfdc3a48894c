using Syvilin.Bat.Common.Sample.Base;

namespace Syvilin.Bat.Common.Sample.Humidity
{
    /// <summary>
    /// Adds nothing to TimeStampedSample; only the type marks Value as humidity.
    /// </summary>
    public class HumiditySample : TimeStampedSample
    {
    }
}
