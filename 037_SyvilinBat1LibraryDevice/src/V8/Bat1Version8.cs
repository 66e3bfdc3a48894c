/*
 * Extends the version 7 behaviour with weighing categories, fleshing scores and the file-parameter
 * flag. Reading runs the base read first and then fills these extra values from the communication
 * layer, both globally and per file. Writing runs the base write, deletes the existing categories
 * and scores, and then writes the new ones. The static helpers take delegates for the per-index
 * getters or setters, so one loop serves both the global lists and each file's lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bat1;
using Bat1.Definition;
using Syvilin.Bat1.Library.Device.Extensions;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.V7;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library.Device.V8
{
    public partial class Bat1Version8 : Bat1Version7
    {
        public Bat1Version8(IBat1RwAction rwAction) : base(rwAction)
        {
        }

        #region Read Levels

        public override ScaleConfig ReadGlobalConfig()
        {
            // The extra fields are added to the configuration returned by the version 7 read.
            ScaleConfig scaleConfig = base.ReadGlobalConfig();

            scaleConfig.EnableFileParameters = CommunicationLayer.GetEnableFileParameters();

            LoadSortingCategories(scaleConfig);
            LoadSortingFleshingScores(scaleConfig);

            return scaleConfig;
        }
        #endregion


        #region Write Levels

        public override void WriteConfig(ScaleConfig scaleConfig)
        {
            // Checked before the base write, so nothing is written for a null configuration.
            if (scaleConfig == null) throw new ArgumentNullException(nameof(scaleConfig));
            base.WriteConfig(scaleConfig);

            // Deleting comes before writing because the save helpers set only indexes 0 to
            // Count-1; without it, entries left from a longer earlier list would remain on the
            // scale.
            DeleteAllCategories();
            DeleteAllFleshingScores();

            WriteCategoriesConfig(scaleConfig);
            WriteFleshingScoresConfig(scaleConfig);
        }

        #endregion


        #region Help Methods

        /// <summary>
        /// Writes each category's name at its position, but writes limits only from index 1 onward:
        /// for three categories, names go to 0, 1 and 2 and limits only to 1 and 2. Weights are
        /// converted to device integers in the given unit.
        /// </summary>
        private static void SaveCategories(ICollection<WeighingCategory> categories, Action<int, string> setCategoryName, Action<int, int> setCategoryLowLimit, Action<int, int> setCategoryHighLimit, Syvilin.Bat.Common.Units.WeightUnits unit)
        {
            for (int index = 0; index < categories.Count; index++)
            {
                WeighingCategory category = categories.ElementAt(index);

                setCategoryName(index, category.Name);
                if (index != 0)
                {
                    setCategoryLowLimit(index, category.LowLimit.WeightToInt(unit));
                    setCategoryHighLimit(index, category.HighLimit.WeightToInt(unit));
                }
            }
        }

        private static void SaveFleshingScores(ICollection<string> fleshingScores, Action<int, string> setFleshingScoreName)
        {
            for (int index = 0; index < fleshingScores.Count; index++)
            {
                string fleshingScore = fleshingScores.ElementAt(index);
                setFleshingScoreName(index, fleshingScore);
            }
        }

        private void LoadSortingFleshingScores(ScaleConfig scaleConfig)
        {
            // The global list is loaded first, then the list of each file the scale reports.
            LoadFleshingScores(scaleConfig.WeighingConfig.WeightSorting.FleshingScores,
                i => CommunicationLayer.GetFleshingScoreName(i));
            
            // Expects the configuration's file list to already hold an entry for each file counted
            // here, since entries are looked up by index.
            int filesCounter = CommunicationLayer.GetFilesCount();
            for (int file = 0; file < filesCounter; file++)
            {
                // A per-iteration copy, so each lambda is bound to this file's index rather than
                // to the loop variable shared by all iterations.
                int fileIndex = file;
                LoadFleshingScores(scaleConfig.FileList.List[fileIndex].FileConfig.WeighingConfig.WeightSorting
                    .FleshingScores,
                    i => CommunicationLayer.GetFileFleshingScoreName(fileIndex, i));
            }
        }

        /// <summary>
        /// Clears the target, then reads at most 16 entries and stops at the first blank or
        /// whitespace name; names "A", "B", "" give two categories, and nothing after the gap is
        /// read. Limits are fetched for each loaded index, including 0.
        /// </summary>
        private static void LoadCategories(ICollection<WeighingCategory> categories, Func<int, string> getCategoryName, Func<int, int> getCategoryLowLimit, Func<int, int> getCategoryHighLimit, Syvilin.Bat.Common.Units.WeightUnits unit)
        {
            categories.Clear();

            for (int index = 0; index < 16; index++)
            {
                string categoryName = getCategoryName(index);
                if (string.IsNullOrWhiteSpace(categoryName)) break;

                WeighingCategory category = new() { Name = categoryName };

                int loadedLowLimit = getCategoryLowLimit(index);
                int loadedHighLimit = getCategoryHighLimit(index);

                category.LowLimit = loadedLowLimit.IntToWeight(unit);
                category.HighLimit = loadedHighLimit.IntToWeight(unit);

                categories.Add(category);
            }
        }

        /// <summary>
        /// Follows the same pattern as LoadCategories: the list is cleared, at most 16 names are
        /// read, and reading stops at the first blank name.
        /// </summary>
        private static void LoadFleshingScores(ICollection<string> fleshingScores, Func<int, string> getFleshingScoreName)
        {
            fleshingScores.Clear();

            for (int index = 0; index < 16; index++)
            {
                string fleshingScoreName = getFleshingScoreName(index);
                if (string.IsNullOrWhiteSpace(fleshingScoreName)) break;
                fleshingScores.Add(fleshingScoreName);
            }
        }

        private void DeleteAllCategories()
        {
            CommunicationLayer.DeleteAllCategories();
            CommunicationLayer.DeleteAllFilesCategories();
        }

        private void DeleteAllFleshingScores()
        {
            CommunicationLayer.DeleteAllFleshingScores();
            CommunicationLayer.DeleteAllFilesFleshingScores();
        }
        #endregion
    }
}
