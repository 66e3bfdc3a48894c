using System.Collections.Generic;
using Syvilin.Bat.Common.Sample.Weight;

namespace ServiceCommon.ExternalConfiguration.Models
{
    /// <summary>
    /// A setting of the external configuration: the register and the value read for it (null when not given).
    /// </summary>
    public class Parameter
    {
        public ExternalConfigurationRegisters Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// The growth curves of the external configuration.
    /// </summary>
    public class Curves
    {
        public Curve Male { get; } = new Curve();

        public Curve Female { get; } = new Curve();
    }

    public class Curve
    {
        public List<CurvePoint> Points { get; } = new List<CurvePoint>();
    }

    /// <summary>
    /// A curve point: the day (X) and the target weight (Y).
    /// </summary>
    public class CurvePoint
    {
        public CurvePoint(int x, Weight y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public Weight Y { get; }
    }
}
