/*
 * Bundles a scale's configuration, flocks and daily statistics; GetFlocks hands out a fresh array
 * copy, so callers cannot alter the stored array.
 */
using Bat2.Module.Model;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Flock = Bat2.Module.Model.Flock;

namespace Syvilin.Bat.Drop.Models;

public class Bat2Scale(Config config, Flock[] flocks, IEnumerable<DailyStatistic> data)
{
    private readonly Flock[] flocks = flocks;
    public IEnumerable<DailyStatistic> Data { get; } = data;
    public Config Config { get; } = config;

    public Flock[] GetFlocks()
    {
        return flocks.ToArray();
    }
}
