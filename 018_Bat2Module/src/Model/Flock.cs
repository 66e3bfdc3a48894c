/*
 * Describes one flock: a header and two 30-point growth curves, the second for males, laid out
 * header first. That makes 13 + 2 × 30 × 4 = 253 bytes, and Read and Write walk the same order.
 */
using SpanDex;

namespace Bat2.Module.Model;

public class Flock
{
    internal const int CurvePointsCount = 30;

    public const byte MinHour = 0;
    /// <summary>
    /// Hours run from 0 to 23.
    /// </summary>
    public const byte MaxHour = 0x17;

    public const ushort MinGrowthCurveDay = 0;
    public const ushort MaxGrowthCurveDay = 999;

    public const ushort MinGrowthCurveWeight = 30;
    public const ushort MaxGrowthCurveWeight = ushort.MaxValue;

    public FlockHeader Header { get; private set; }

    public CurvePoint[] GrowthCurve { get; internal set; }

    public CurvePoint[] GrowthCurveMale { get; internal set; }

    /// <summary>
    /// The curve arrays start with null entries, which WriteGrowthCurve turns into zero points.
    /// </summary>
    public Flock()
    {
        Header = new FlockHeader();
        GrowthCurve = new CurvePoint[CurvePointsCount];
        GrowthCurveMale = new CurvePoint[CurvePointsCount];
    }
    internal static int Size() => FlockHeader.Size()
                                  + CurvePoint.Size() * CurvePointsCount * 2;

    internal static Flock Read(ref SpanReader reader)
    {
        return new Flock
        {
            Header = FlockHeader.Read(ref reader),
            GrowthCurve = ReadGrowthCurve(ref reader),
            GrowthCurveMale = ReadGrowthCurve(ref reader),
        };
    }

    private static CurvePoint[] ReadGrowthCurve(ref SpanReader reader)
    {
        var points = new CurvePoint[CurvePointsCount];

        for (var i = 0; i < points.Length; i++)
        {
            points[i] = CurvePoint.Read(ref reader);
        }

        return points;
    }

    internal static void Write(Flock self, ref SpanWriter writer)
    {
        FlockHeader.Write(self.Header, ref writer);
        WriteGrowthCurve(self.GrowthCurve, ref writer);
        WriteGrowthCurve(self.GrowthCurveMale, ref writer);
    }

    /// <summary>
    /// Writes exactly 30 points: absent or null entries become a CurvePoint with day 0 and weight
    /// 0, and extra entries are dropped, so the flock keeps its fixed size.
    /// </summary>
    private static void WriteGrowthCurve(CurvePoint[] curvePoints, ref SpanWriter writer)
    {
        for (int i = 0; i < CurvePointsCount; i++)
        {
            var flock = curvePoints.Length > i ? curvePoints[i] : null;
            flock ??= new CurvePoint();
            CurvePoint.Write(flock, ref writer);
        }
    }
}
