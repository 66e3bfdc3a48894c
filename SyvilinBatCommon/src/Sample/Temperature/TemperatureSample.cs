using Syvilin.Bat.Common.Sample.Base;

namespace Syvilin.Bat.Common.Sample.Temperature
{
    /// <summary>
    /// Adds nothing to TimeStampedSample; only the type marks Value as temperature.
    /// </summary>
    public class TemperatureSample : TimeStampedSample
    {
    }
}
