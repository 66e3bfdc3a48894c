using Syvilin.Bat.Drop.Repository.Models.Bat2;

namespace Syvilin.Bat.Drop.Export.Models;

/// <summary>
/// The birds a statistic counts: females, males, or all birds of a flock weighed without sexes.
/// </summary>
public enum Sex
{
    Mixed,
    Female,
    Male
}

/// <summary>
/// One export row: the statistic of one sex on one day.
/// </summary>
public class SexStat
{
    public DateTimeOffset TimeStamp { get; set; }
    public ushort DayNumber { get; set; }
    public Sex Sex { get; set; }
    public int Count { get; set; }
    public double Average { get; set; }
    public double Gain { get; set; }
    public double Target { get; set; }
    public double Sigma { get; set; }
    public float Cv { get; set; }
    public byte Uniformity { get; set; }
    public Histogram Histogram { get; set; }
    public ICollection<WeightRecord> Samples { get; set; }
}

public static class SexStatExtensions
{
    /// <summary>
    /// One row per sex a day holds. A day without a male statistic was weighed without sexes, so
    /// its female statistic counts all birds (Mixed).
    /// </summary>
    public static IEnumerable<SexStat> Map(this IEnumerable<DailyStatistic> statistics)
    {
        if (statistics is null)
            throw new ArgumentNullException(nameof(statistics));

        foreach (var day in statistics.Where(w => w is not null))
        {
            if (day.FemaleStatistic is not null)
                yield return Map(day, day.FemaleStatistic, day.MaleStatistic is null ? Sex.Mixed : Sex.Female);
            if (day.MaleStatistic is not null)
                yield return Map(day, day.MaleStatistic, Sex.Male);
        }
    }

    private static SexStat Map(DailyStatistic day, Stat stat, Sex sex) => new()
    {
        TimeStamp = day.TimeStamp,
        DayNumber = day.DayNumber,
        Sex = sex,
        Count = stat.Count,
        Average = stat.Average,
        Gain = stat.Gain,
        Target = stat.Target,
        Sigma = stat.Sigma,
        Cv = stat.Cv,
        Uniformity = stat.Uniformity,
        Histogram = stat.Histogram,
        Samples = stat.Samples
    };
}
