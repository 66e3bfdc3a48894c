using Syvilin.Bat.Common.Sample.Base;

namespace Syvilin.Bat.Common.Sample.Co2
{
    /// <summary>
    /// Adds nothing to TimeStampedSample; only the type marks Value as CO2.
    /// </summary>
    public class Co2Sample : TimeStampedSample
    {
    }
}
