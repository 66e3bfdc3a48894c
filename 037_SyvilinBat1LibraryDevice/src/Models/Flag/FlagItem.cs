/*
 * Wraps a FilterFlag with a display name and converts it to and from SampleDesignation. In that
 * form the flag's byte is split into Flag and Index. Range comparisons on the enum value mark the
 * item as a sex, limit, category or fleshing-score flag. Equality is custom: two category items,
 * or two fleshing-score items, with non-blank names compare by name, and all other pairs compare
 * by Index. GetHashCode folds both groups into one hash so that items equal by name still hash
 * alike.
 */
using System;
using Bat1.Config;
using Syvilin.Bat.Common;
using Bat1;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Library.Device.Models.Flag
{
    public class FlagItem
    {
        public FlagItem(FilterFlag index) : this()
        {
            Index = index;
        }

        /// <summary>
        /// The name starts empty, so equality falls back to Index until a name is set.
        /// </summary>
        public FlagItem()
        {
            Name = string.Empty;
        }

        // Index ve scale
        public FilterFlag Index { get; set; }

        // Text
        public string Name { get; set; }

        // Metoda vracící boolean hodnotu, zda je objekt typu Category
        public bool IsCategoryFlag => Index >= FilterFlag.Filter7 && Index <= FilterFlag.Filter15;

        // Metoda vracící boolean hodnotu, zda je objekt typu Fleshing score
        public bool IsFleshingScoreFlag => Index >= FilterFlag.Filter6 && Index <= FilterFlag.Filter14;

        public bool IsSexFlag => Index == FilterFlag.Female || Index == FilterFlag.Male;

        public bool IsLimitFlag => Index >= FilterFlag.Selected1 && Index <= FilterFlag.Selected3;

        // Pomocná metoda vracející index Category
        public int GetCategoryIndex() => IsCategoryFlag ? (int)Index - (int)FilterFlag.Filter7 : -1;

        #region Converts

        public static FlagItem Create(SampleDesignation sample)
        {
            // A sample Index of -1 adds no offset; otherwise it is added to the flag, e.g. Flag
            // 0x10 with Index 3 gives 0x13.
            int offset = (sample.Index != -1) ? sample.Index : 0;
            int value = ((int)sample.Flag) + offset;

            return new FlagItem
            {
                Index = (FilterFlag)value
            };
        }

        // Converts FlagItem to SampleDesignation
        public SampleDesignation Tansform()
        {
            // The enum value is narrowed to a byte before it is split.
            byte index = (byte)Index;

            SampleDesignation addictiveSample = new SampleDesignation();

            // Values 0 to 5 are plain flags with Index -1. Above 5 the high nibble is the flag and
            // the low nibble is the index, e.g. 0x13 gives flag 0x10 and index 3, the reverse of
            // Create.
            if (index <= 5)
            {
                addictiveSample.Flag = (SampleFlag)index;
                addictiveSample.Index = -1;
            }
            else
            {
                // add index
                addictiveSample.Flag = (SampleFlag)(index & 0xF0);
                addictiveSample.Index = index & 0x0F;
            }

            return addictiveSample;
        }

        #endregion

        #region Overloads

        protected bool Equals(FlagItem other)
        {
            // Delegates to the == operator, so name-based matching applies to Equals as well.
            return this == other;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Category and fleshing score items can be equal across indexes and names, so they share one hash.
                return (int)((IsCategoryFlag || IsFleshingScoreFlag) ? FilterFlag.Filter6 : Index) * 397;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a base instance.
            return obj.GetType() == GetType() && Equals((FlagItem)obj);
        }

        //Metoda porovnávající FlagItems abz při aktuální komparaci Category a Fleshing score byl brán v potaz i text.
        public static bool operator ==(FlagItem a, FlagItem b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            // Names decide only when both items are category flags or both are fleshing-score
            // flags. A category item compared with a fleshing-score item falls through to Index.
            if ((a.IsCategoryFlag && b.IsCategoryFlag) || (a.IsFleshingScoreFlag && b.IsFleshingScoreFlag))
            {
                if (!string.IsNullOrWhiteSpace(a.Name) && !string.IsNullOrWhiteSpace(b.Name))
                {
                    // Uses an ordinal, case-sensitive name comparison, and Index is ignored in
                    // this case.
                    return a.Name.Equals(b.Name);
                }
            }

            return a.Index == b.Index;
        }

        public static bool operator !=(FlagItem a, FlagItem b)
        {
            return !(a == b);
        }
        #endregion
    }
}
