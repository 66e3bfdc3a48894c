/*
 * One version 1.0.0 sample: a weight with hour and minute, no date.
 */
namespace Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0 {
    public class WeightRecord100 {
        public byte Hour { get; set; }
        public byte Minute { get; set; }
        public double Weight { get; set; }
    }
}
