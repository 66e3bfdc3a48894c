using Bat1.Config;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Extensions
{
    /// <summary>
    /// Texts shown to the user for units, flags and sorting modes.
    /// </summary>
    public static class Extensions
    {
        public static string ToLocalizableString(this WeightUnits units)
        {
            switch (units)
            {
                case WeightUnits.Gram:
                    return "g";
                case WeightUnits.Kilogram:
                    return "kg";
                case WeightUnits.Pound:
                    return "lb";
                case WeightUnits.PoundOz:
                    return "lb oz";
                case WeightUnits.Ounce:
                    return "oz";
                case WeightUnits.Milligrams:
                    return "mg";
                default:
                    // Units without a text of their own show their enum name.
                    return units.ToString();
            }
        }

        /// <summary>
        /// A named flag (category or fleshing score) shows its name.
        /// </summary>
        public static string ToLocalizableString(this FlagItem flag)
        {
            // flag must not be null, since Name is read first; an empty or whitespace name falls
            // back to the text for the index.
            if (!string.IsNullOrWhiteSpace(flag.Name))
            {
                return flag.Name;
            }

            switch (flag.Index)
            {
                case FilterFlag.None:
                    return Resources.FlagNone;
                case FilterFlag.Light:
                    return Resources.FlagLight;
                case FilterFlag.Ok:
                    return Resources.FlagOk;
                case FilterFlag.Heavy:
                    return Resources.FlagHeavy;
                case FilterFlag.Male:
                    return Resources.FlagMale;
                case FilterFlag.Female:
                    return Resources.FlagFemale;
                case FilterFlag.GroupSex:
                    return Resources.FlagSex;
                case FilterFlag.GroupLimit:
                    return Resources.FlagLimit;
                case FilterFlag.GroupCategorization:
                    return Resources.WeightSortCategories;
                case FilterFlag.GroupFleshingScore:
                    return Resources.FleshingScore;
                case FilterFlag.GroupAll:
                    return Resources.AllFlags;
                default:
                    // A flag index without a text shows its number.
                    return ((int) flag.Index).ToString();
            }
        }

        public static string Localize(this SortingMode mode)
        {
            switch (mode)
            {
                case SortingMode.None:
                    return Resources.WeightSortNone;
                case SortingMode.DistributionOnlyHeavy:
                    return Resources.WeightSortLightHeavy;
                case SortingMode.DistributionOkAndHeavy:
                    return Resources.WeightSortLightOkHeavy;
                case SortingMode.Categories:
                    return Resources.WeightSortCategories;
                case SortingMode.FleshingScore:
                    return Resources.WeightSortFleshingScore;
                default:
                    // A mode without a text shows its enum name.
                    return mode.ToString();
            }
        }
    }
}
