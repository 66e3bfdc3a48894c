namespace Syvilin.Bat.Common.Sample.Weight
{
    /// <summary>
    /// A weight value, such as a point of a growth curve.
    /// </summary>
    public class Weight
    {
        public Weight(double value)
        {
            this.Value = value;
        }

        public double Value { get; }
    }
}
