/*
 * Holds a WeighingConfig copied from a scale config or from another weighing config. Only Saving
 * and WeightSorting are set on the copy. The weight sorting, its category list and its
 * fleshing-score list are rebuilt as new objects, so editing the copy's lists leaves the source
 * alone. The parameterless constructor copies a freshly constructed WeighingConfig.
 */
using System;
using Syvilin.Bat1.Library.Device.Helpers;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library.Device.Models.Files
{
    public class FileConfig
    {
        public WeighingConfig WeighingConfig { get; set; }

        public FileConfig() : this(new WeighingConfig())
        {
        }

        #region Konstruktor kopie

        public FileConfig(ScaleConfig scaleConfig)
        {
            if (scaleConfig == null) throw new ArgumentNullException(nameof(scaleConfig));
            // A null WeighingConfig inside scaleConfig causes a NullReferenceException when
            // CopyConfig reads it.
            CopyConfig(scaleConfig.WeighingConfig);
        }

        public FileConfig(WeighingConfig weighingConfig)
        {
            if (weighingConfig == null) throw new ArgumentNullException(nameof(weighingConfig));
            CopyConfig(weighingConfig);
        }

        private void CopyConfig(WeighingConfig weighingConfig)
        {
            // Saving is assigned as it stands, while WeightSorting is rebuilt member by member
            // below.
            WeighingConfig = new WeighingConfig
            {
                Saving = weighingConfig.Saving,
                WeightSorting = CopyWeightSorting(weighingConfig.WeightSorting)
            };
        }

        private static WeightSortingConfig CopyWeightSorting(WeightSortingConfig conf)
        {
            return new WeightSortingConfig
            {
                Mode = conf.Mode,
                LowLimit = conf.LowLimit,
                HighLimit = conf.HighLimit,
                Categories = CopyCategories(conf.Categories),
                FleshingScores = CopyFleshingScores(conf.FleshingScores)
            };
        }

        private static ICollection<WeighingCategory> CopyCategories(IEnumerable<WeighingCategory> origin)
        {
            // Each category becomes a new WeighingCategory with the same name and limits, and a
            // null Categories collection makes Select throw.
            return origin.Select(category => new WeighingCategory
            {
                Name = category.Name,
                LowLimit = category.LowLimit,
                HighLimit = category.HighLimit
            }).ToList();
        }

        private static ICollection<string> CopyFleshingScores(IEnumerable<string> origin)
        {
            // ToList creates a separate list, so adding or removing scores on the copy does not
            // touch the source.
            return origin.ToList();
        }

        #endregion
    }
}
