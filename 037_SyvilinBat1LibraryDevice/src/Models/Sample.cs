namespace Syvilin.Bat1.Library.Device.Models
{
    using global::Bat1.Config;
    using Extensions;
    using Flag;
    using Helpers;
    using Syvilin.Bat.Common.Units;
    using Syvilin.Bat.Common.Units.Conversion;
    using Syvilin.Bat1.Models;
    using Weighing;

    /// <summary>
    /// Struktura obsahující datum, čas, hmotnost a příznak kategorie zvířete.
    /// </summary>
    public class Sample : ICloneable
    {
        /// <summary>
        /// Získá nebo nastaví datum a čas výsledku měření.
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Získá nebo nastaví číselnou hodnotu hmotnosti v kg.
        /// </summary>
        public float Weight { get; set; }

        /// <summary>
        /// Získá nebo nastaví příznak.
        /// </summary>
        public FlagItem FlagItem { get; set; }

        public Sample()
        {
            FlagItem = new FlagItem();
        }

        /// <summary>
        /// Returns null rather than an empty collection when the active sorting mode is not
        /// CLASSES.
        /// </summary>
        public static ICollection<WeighingCategory>? GetCurrentCategories(WeighingData weighingData)
        {
            if (weighingData == null)
            {
                throw new ArgumentNullException(nameof(weighingData));
            }

            if (GetCurrentSortingMode(weighingData) != SortingMode.CLASSES)
            {
                return null;
            }

            ICollection<WeighingCategory> categories = weighingData.ScaleConfig.WeighingConfig.WeightSorting.Categories;
            // With file parameters enabled, the settings of the current file replace the
            // scale-wide ones; the same rule is used for sorting mode and fleshing scores.
            if (weighingData.ScaleConfig.EnableFileParameters)
            {
                categories = weighingData.File.FileConfig.WeighingConfig.WeightSorting.Categories;
            }

            return categories;
        }

        public static ICollection<string>? GetCurrentFleshingScore(WeighingData weighingData)
        {
            if (weighingData == null)
            {
                throw new ArgumentNullException(nameof(weighingData));
            }

            // Returns null when the active sorting mode is not FLESHING_SCORE.
            if (GetCurrentSortingMode(weighingData) != SortingMode.FLESHING_SCORE)
            {
                return null;
            }

            if (!weighingData.ScaleConfig.EnableFileParameters)
            {
                return weighingData.ScaleConfig.WeighingConfig.WeightSorting.FleshingScores;
            }

            return weighingData.File.FileConfig.WeighingConfig.WeightSorting.FleshingScores;
        }

        private static SortingMode GetCurrentSortingMode(WeighingData weighingData)
        {
            SortingMode sortingMode = weighingData.ScaleConfig.WeighingConfig.WeightSorting.Mode;
            if (weighingData.ScaleConfig.EnableFileParameters)
            {
                sortingMode = weighingData.File.FileConfig.WeighingConfig.WeightSorting.Mode;
            }

            return sortingMode;
        }

        /// <summary>
        /// For floats, NaN is neither less nor greater than anything, so it compares equal to every
        /// weight.
        /// </summary>
        private static int WeightComparison(Sample x, Sample y)
        {
            if (x.Weight < y.Weight)
            {
                return -1;
            }

            if (x.Weight > y.Weight)
            {
                return 1;
            }

            return 0;
        }

        private static int FlagComparison(Sample x, Sample y)
        {
            if (x.FlagItem.Index < y.FlagItem.Index)
            {
                return -1;
            }

            if (x.FlagItem.Index > y.FlagItem.Index)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Komparátor, porovnávací funkce při řazení struktur Sample podle času.
        /// </summary>
        /// <param name="x">První objekt typu Sample.</param>
        /// <param name="y">Druhý objekt typu Sample.</param>
        /// <returns>
        /// Menší než nula (x &lt; y), nula (x = y), větší než nula (x &gt; y).
        /// </returns>
        public static int CompareByTime(Sample x, Sample y)
        {
            if (x == null)
            {
                throw new ArgumentNullException(nameof(x));
            }

            if (y == null)
            {
                throw new ArgumentNullException(nameof(y));
            }

            // Ties on time fall back to weight and then flag index, so samples that differ only in
            // weight or flag still get a fixed order.
            int iResult = DateTime.Compare(x.DateTime, y.DateTime);

            if (iResult != 0)
            {
                return iResult;
            }

            iResult = WeightComparison(x, y);

            if (iResult != 0)
            {
                return iResult;
            }

            return FlagComparison(x, y);
        }

        /// <summary>
        /// Komparátor, porovnávací funkce při řazení struktur Sample podle hmotnosti.
        /// </summary>
        /// <param name="x">První objekt typu Sample.</param>
        /// <param name="y">Druhý objekt typu Sample.</param>
        /// <returns>
        /// Menší než nula (x &lt; y), nula (x = y), větší než nula (x &gt; y).
        /// </returns>
        public static int CompareByWeight(Sample x, Sample y)
        {
            if (x == null)
            {
                throw new ArgumentNullException(nameof(x));
            }

            if (y == null)
            {
                throw new ArgumentNullException(nameof(y));
            }

            // Ties on weight fall back to time and then flag index.
            int iResult = WeightComparison(x, y);

            if (iResult != 0)
            {
                return iResult;
            }

            iResult = DateTime.Compare(x.DateTime, y.DateTime);
            if (iResult != 0)
            {
                return iResult;
            }

            return FlagComparison(x, y);
        }

        public object Clone()
        {
            return DeepClone();
        }

        /// <summary>
        /// The FlagItem is recreated, so changing the flag on the copy does not affect the
        /// original.
        /// </summary>
        public Sample DeepClone()
        {
            return new Sample()
            {
                DateTime = this.DateTime,
                Weight = this.Weight,
                FlagItem = new FlagItem
                {
                    Index = this.FlagItem.Index,
                    Name = this.FlagItem.Name,
                },
            };
        }
    }
}
