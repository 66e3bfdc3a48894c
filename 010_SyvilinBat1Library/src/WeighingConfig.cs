/*
 * Combines weight sorting and saving settings; the constructor gives sorting its default category
 * list.
 */
namespace Syvilin.Bat1.Library
{
    public class WeighingConfig
    {
        public WeightSortingConfig WeightSorting;
        public SavingConfig Saving;

        public WeighingConfig()
        {
            WeightSorting = new WeightSortingConfig();
        }
    }
}
