/*
 * Keeps the filter flags found in a weighing, with queries for particular kinds of flag, ordering
 * by index, and duplicate-free insertion reserved for subclasses.
 */
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    public class WeighingFlag
    {
        public WeighingFlag()
        {
            FlagList = new List<FlagItem>();
        }

        public List<FlagItem> FlagList { get; protected set; }

        public bool ContainsFlag(FilterFlag flag)
        {
            return FlagList.FirstOrDefault(f => f.Index == flag) != null;
        }

        public bool ContainsCategoryFlag()
        {
            return FlagList.FirstOrDefault(f => f.IsCategoryFlag) != null;
        }

        public bool ContainsFleshingScoreFlag()
        {
            return FlagList.FirstOrDefault(f => f.IsFleshingScoreFlag) != null;
        }

        public void SortFlagList()
        {
            // Assigns a new sorted list, so a reference to the old list taken earlier keeps its
            // old order.
            FlagList = FlagList.OrderBy(o => o.Index).ToList();
        }

        protected void AddFlag(FilterFlag flag, string name = "")
        {
            // A named flag is deduplicated by name and an unnamed flag by index, so flags with the
            // same index but different names are all kept, while a repeated unnamed index is
            // dropped.
            if ((!string.IsNullOrWhiteSpace(name)
                ? FlagList.FirstOrDefault(f => f.Name.Equals(name))
                : FlagList.FirstOrDefault(f => f.Index == flag)) == null)
                FlagList.Add(new FlagItem {Index = flag, Name = name});
        }

        protected void AddFlag(FlagItem record)
        {
            AddFlag(record.Index, record.Name);
        }
    }
}
