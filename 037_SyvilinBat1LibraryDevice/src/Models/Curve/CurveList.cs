namespace Syvilin.Bat1.Library.Device.Models.Curve
{
    /// <summary>
    /// Growth curves kept sorted by name.
    /// </summary>
    public class CurveList
    {
        public List<Curve> List { get; } = new List<Curve>();

        public void Add(Curve curve)
        {
            if (curve == null) throw new ArgumentNullException(nameof(curve));

            List.Add(curve);
            List.Sort(Curve.CompareByName);
        }
    }
}
