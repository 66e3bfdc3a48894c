namespace Syvilin.Bat1.Library.Device.Models.Curve
{
    /// <summary>
    /// One point of a growth curve: the weight on a day of age.
    /// </summary>
    public struct CurvePoint
    {
        public CurvePoint(int day, float weight)
        {
            Day = day;
            Weight = weight;
        }

        public int Day { get; set; }

        public float Weight { get; set; }

        public static int CompareByDay(CurvePoint x, CurvePoint y)
        {
            return x.Day.CompareTo(y.Day);
        }
    }
}
