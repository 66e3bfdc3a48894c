using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Ui
{
    /// <summary>
    /// The flags the program gives a meaning of its own.
    /// </summary>
    public static class FlagIndex
    {
        /// <summary>
        /// The flag of the results over all samples of a weighing.
        /// </summary>
        public const FilterFlag Total = FilterFlag.All;

        /// <summary>
        /// The flag of the first weight category; category n has FirstCategory + n.
        /// </summary>
        public const FilterFlag FirstCategory = FilterFlag.Category1;

        /// <summary>
        /// The flag of the first fleshing score; score n has FirstFleshingScore + n.
        /// </summary>
        public const FilterFlag FirstFleshingScore = FilterFlag.FleshingScore1;
    }
}
