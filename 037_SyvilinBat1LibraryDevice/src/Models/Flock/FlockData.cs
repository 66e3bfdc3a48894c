/*
 * A plain value struct that holds a day number with target, difference, counts above and below,
 * and gain.
 */
namespace Syvilin.Bat1.Library.Device.Models.Flock
{
    public struct FlockData
    {
        public int Day { get; set; }

        public float Target { get; set; }

        public float Difference { get; set; }

        public int CountAbove { get; set; }

        public int CountBelow { get; set; }

        public float Gain { get; set; }
    }
}
