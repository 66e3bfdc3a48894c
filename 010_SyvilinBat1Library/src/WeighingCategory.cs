/*
 * Holds a named category with a low and a high limit value.
 */
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat1.Library
{
    public class WeighingCategory
    {
        public string Name { get; set; }
        public double LowLimit { get; set; }
        public double HighLimit { get; set; }
    }
}
