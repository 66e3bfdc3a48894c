/*
 * Holds weight sorting settings: the mode, the low and high limits, the weighing categories and
 * the fleshing score names. A new instance starts with one category named DEFAULT and no fleshing
 * scores. InitCategories returns the category list to that single default entry.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat1.Models;
using Bat1.Config;
using Bat1;

namespace Syvilin.Bat1.Library
{
    public class WeightSortingConfig
    {
        public const string DefaultCategoryName = "DEFAULT";
        /// <summary>
        /// These limits are not checked by this class, so callers must enforce them when adding
        /// entries.
        /// </summary>
        public const int MaximumCategoriesCount = 16;
        public const int MaximumFleshingScoreCount = 16;
        public const int MaximumCategoryNameSize = 15;
        public const int MaximumFleshingScoreNameSize = 15;
        public const string DefaultFleshingScoreName = "1";

        readonly WeighingCategory defaultCategory = new WeighingCategory { Name = DefaultCategoryName };

        public WeightSortingConfig()
        {
            Categories = new List<WeighingCategory> { defaultCategory };
            FleshingScores = new List<String>();
        }

        public SortingMode Mode { get; set; }
        public ICollection<WeighingCategory> Categories { get; set; }
        public ICollection<string> FleshingScores { get; set; }
        public double LowLimit { get; set; }
        public double HighLimit { get; set; }
        /// <summary>
        /// Shares the array held by Bat1.Constants, so any change to its elements is seen there as
        /// well.
        /// </summary>
        public static readonly char[] InputNameCharacters = global::Bat1.Constants.PermittedInputLeters;

        public void InitCategories()
        {
            // Acts on whichever collection the Categories setter last received, not only the list
            // the constructor built.
            Categories.Clear();
            Categories.Add(defaultCategory);
        }
    }
}
