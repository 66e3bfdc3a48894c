/*
 * Holds one set of version 1.0.0 weighing statistics whose samples keep only hour and minute;
 * Stat1_0_0Extensions.MapTo turns it into a current Stat.
 */
using System.Collections.Generic;
using Syvilin.Bat.Drop.Repository.Models.Bat2;

namespace Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0 {
    public class Stat100 {
        public Stat100() {
            Samples = new List<WeightRecord100>();
        }

        public int Count { get; set; }
        public double Average { get; set; }
        public double Gain { get; set; }
        public double Target { get; set; }
        public double Sigma { get; set; }
        public float Cv { get; set; }
        public byte Uniformity { get; set; }
        public Histogram Histogram { get; set; }
        /// <summary>
        /// Created empty in the constructor and cannot be reassigned.
        /// </summary>
        public ICollection<WeightRecord100> Samples { get; }
    }
}
