using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models;

namespace Syvilin.Bat1.Library.Device.V8
{
    /// <summary>
    /// Sorting categories and fleshing scores, which firmware 8 keeps globally and per file.
    /// </summary>
    public partial class Bat1Version8
    {
        /// <summary>
        /// Reads the global categories, then each file's; the file list read by the base class must
        /// hold at least as many files as the device reports.
        /// </summary>
        private void LoadSortingCategories(ScaleConfig scaleConfig)
        {
            WeightUnits units = scaleConfig.Units.Units;
            LoadCategories(scaleConfig.WeighingConfig.WeightSorting.Categories,
                i => CommunicationLayer.GetCategoryName(i),
                i => CommunicationLayer.GetCategoryLowLimit(i),
                i => CommunicationLayer.GetCategoryHighLimit(i),
                units);

            int filesCounter = CommunicationLayer.GetFilesCount();
            for (int file = 0; file < filesCounter; file++)
            {
                // A copy per iteration, so each lambda keeps its own file index.
                int fileIndex = file;
                LoadCategories(scaleConfig.FileList.List[fileIndex].FileConfig.WeighingConfig.WeightSorting.Categories,
                    i => CommunicationLayer.GetFileCategoryName(fileIndex, i),
                    i => CommunicationLayer.GetFileCategoryLowLimit(fileIndex, i),
                    i => CommunicationLayer.GetFileCategoryHighLimit(fileIndex, i),
                    units);
            }
        }

        /// <summary>
        /// Writes the global categories, then those of each file the base class created on the
        /// device; files it dropped at the device's limit have no slots to write to.
        /// </summary>
        private void WriteCategoriesConfig(ScaleConfig scaleConfig)
        {
            WeightUnits units = scaleConfig.Units.Units;
            SaveCategories(scaleConfig.WeighingConfig.WeightSorting.Categories,
                CommunicationLayer.SetCategoryName,
                CommunicationLayer.SetCategoryLowLimit,
                CommunicationLayer.SetCategoryHighLimit,
                units);

            int filesCount = Math.Min(scaleConfig.FileList.List.Count, CommunicationLayer.GetFilesCount());
            for (int file = 0; file < filesCount; file++)
            {
                int fileIndex = file;
                SaveCategories(scaleConfig.FileList.List[fileIndex].FileConfig.WeighingConfig.WeightSorting.Categories,
                    (i, name) => CommunicationLayer.SetFileCategoryName(fileIndex, i, name),
                    (i, limit) => CommunicationLayer.SetFileCategoryLowLimit(fileIndex, i, limit),
                    (i, limit) => CommunicationLayer.SetFileCategoryHighLimit(fileIndex, i, limit),
                    units);
            }
        }

        /// <summary>
        /// Writes the global fleshing scores, then those of each file created on the device.
        /// </summary>
        private void WriteFleshingScoresConfig(ScaleConfig scaleConfig)
        {
            SaveFleshingScores(scaleConfig.WeighingConfig.WeightSorting.FleshingScores,
                CommunicationLayer.SetFleshingScoreName);

            int filesCount = Math.Min(scaleConfig.FileList.List.Count, CommunicationLayer.GetFilesCount());
            for (int file = 0; file < filesCount; file++)
            {
                int fileIndex = file;
                SaveFleshingScores(scaleConfig.FileList.List[fileIndex].FileConfig.WeighingConfig.WeightSorting.FleshingScores,
                    (i, name) => CommunicationLayer.SetFileFleshingScoreName(fileIndex, i, name));
            }
        }
    }
}
