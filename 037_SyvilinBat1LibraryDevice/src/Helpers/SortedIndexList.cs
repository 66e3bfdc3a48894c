/*
 * Holds sorted integer indexes into another sequence and shifts them when items are inserted or
 * removed there. Adding an index that is already present first calls MakeRoom, which raises every
 * entry at or above it by one. RemoveAndMove drops an index and lowers the higher ones by one, and
 * Replace chains the two.
 */
using System.Collections.Generic;

namespace Syvilin.Bat1.Library.Device.Helpers
{
    public class SortedIndexList : List<int>
    {
        public new void Add(int index)
        {
            if (!Contains(index))
            {
                base.Add(index);
                Sort();
                return;
            }

            MakeRoom(index);
            base.Add(index);
            Sort();
        }

        public void RemoveAndMove(int index)
        {
            if (Contains(index))
            {
                Remove(index);
            }

            for (int i = 0; i < Count; i++)
            {
                if (this[i] > index)
                {
                    this[i] = this[i] - 1;
                }
            }
        }

        // Uvolni prostor ve vysledcich pro novy vzorek. Vysledky s hodnotou a vyssi zvysi index o jednicku
        public void MakeRoom(int index)
        {
            if (Count == 0)
            {
                return;
            }

            // Past the largest entry there is nothing to shift; this check relies on the list
            // staying sorted.
            if (index > this[Count-1])
            {
                return;
            }

            for (int i = 0; i < Count; i++)
            {
                if (this[i] >= index)
                {
                    this[i] = this[i] + 1;
                }
            }
        }

        public void Replace(int oldIndex, int newIndex)
        {
            if (Count == 0)
            {
                return;
            }

            bool containsOld = Contains(oldIndex);
            bool containsNew = Contains(newIndex);

            if (containsOld && containsNew)
            {
                return;
            }

            RemoveAndMove(oldIndex);
            if (containsOld)
            {
                Add(newIndex);
            }
            else
            {
                // The slot still opens when oldIndex was absent, e.g. {2,5} with Replace(3,4):
                // RemoveAndMove gives {2,4}, then MakeRoom(4) gives {2,5}.
                MakeRoom(newIndex);
            }
        }
    }
}
