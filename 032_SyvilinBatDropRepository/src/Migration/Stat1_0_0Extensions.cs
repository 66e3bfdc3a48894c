/*
 * Converts a version 1.0.0 Stat100 into the current Stat, copying its figures and giving each
 * sample a full DateTime built from a supplied day.
 */
using System.Linq;
using Syvilin.Bat.Drop.Repository.Models.Bat2;

namespace Syvilin.Bat.Drop.Repository.Migration {
    internal static class Stat1_0_0Extensions {
        public static Stat MapTo(this Models1_0_0To2_0_0.Stat100 model, System.DateTimeOffset timeStamp) {
            if (model is null) {
                return null;
            }

            var target = new Stat {
                Count = model.Count,
                Average = model.Average,
                Gain = model.Gain,
                Target = model.Target,
                Sigma = model.Sigma,
                Cv = model.Cv,
                Uniformity = model.Uniformity,
                Histogram = model.Histogram
            };
            if (model.Samples is not null) {
                foreach (var sample in model.Samples) {
                    // Each sample takes the year, month and day of timeStamp plus its own Hour and
                    // Minute, with zero seconds; Hour 14 and Minute 30 give 14:30:00 on that day.
                    // The offset is dropped, and an out-of-range hour or minute throws.
                    target.Samples.Add(new WeightRecord {
                        Weight = sample.Weight,
                        DateTime = new System.DateTime(timeStamp.Year, timeStamp.Month, timeStamp.Day, sample.Hour, sample.Minute, 0)
                    });
                }
            }

            return target;
        }
    }
}
