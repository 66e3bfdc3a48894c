/*
 * Holds how weighings are saved: the mode, the multi-bird flag and count, and the filter,
 * stabilisation and minimum-weight values, all as one value type.
 */
namespace Syvilin.Bat1.Library
{
    using global::Bat1.Config;

    public struct SavingConfig
    {
        public SavingMode Mode { get; set; }
        public bool EnableMoreBirds { get; set; }
        public int NumberOfBirds { get; set; }
        public double Filter { get; set; }
        public double StabilisationTime { get; set; }
        public double MinimumWeight { get; set; }
        public double StabilisationRange { get; set; }
    }
}
