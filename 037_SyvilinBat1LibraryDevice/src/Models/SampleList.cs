/*
 * Holds weighing samples in a list and keeps MinDateTime and MaxDateTime in step with every add,
 * remove and rebuild. Samples are read through a single cursor: First positions it on the first
 * sample that matches a FlagItem filter, and each Read publishes that sample in the Sample
 * property before moving on to the next match. GetWeights, the flag-aware RemoveAt and
 * StatisticResult all walk this cursor, so each of them restarts any walk already in progress.
 * Convert, MoveDecimalPoint, SetWeighingStart and DivideWeights rewrite weights or times across
 * the whole list.
 */
namespace Syvilin.Bat1.Library.Device.Models
{
    using global::Bat1.Config;
    using Extensions;
    using Flag;
    using Syvilin.Bat.Common;
    using Syvilin.Bat.Common.Units;
    using Syvilin.Bat.Common.Units.Conversion;
    using Syvilin.Bat1.Models.Statistics;

    /// <summary>
    /// Třída s polem struktur Sample - seznam vážení.
    /// </summary>
    public class SampleList
    {
        /// <summary>
        /// Backing list. ModifyList and the copy constructor replace this reference instead of
        /// changing it in place.
        /// </summary>
        private List<Sample> list = new List<Sample>();

        /// <summary>
        /// Index of the sample the next Read returns, or -1 when no walk has started or the walk is
        /// finished.
        /// </summary>
        private int findPosition;

        /// <summary>
        /// Získá první (nejstarší) datum vážení.
        /// </summary>
        public DateTime MinDateTime { get; private set; }

        /// <summary>
        /// Získá poslední (nejnovější) datum vážení.
        /// </summary>
        public DateTime MaxDateTime { get; private set; }

        /// <summary>
        /// Získá poslední přiřazený záznam.
        /// </summary>
        public Sample Sample { get; private set; }

        /// <summary>
        /// Clear sets the empty state: sentinel min/max dates and a cursor of -1.
        /// </summary>
        public SampleList()
        {
            Clear();
        }

        /// <summary>
        /// Clear runs first so the cursor starts at -1. The Sample property is not copied from the
        /// source.
        /// </summary>
        public SampleList(SampleList source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            Clear();
            list = source.list.Clone();
            MinDateTime = source.MinDateTime;
            MaxDateTime = source.MaxDateTime;
        }

        /// <summary>
        /// Sentinels are reversed (min holds the largest date, max the smallest), so the first
        /// UpdateMinMaxDateTime call replaces both.
        /// </summary>
        private void ClearMinMaxDateTime()
        {
            MinDateTime = DateTime.MaxValue;
            MaxDateTime = DateTime.MinValue;
        }

        private void UpdateMinMaxDateTime(Sample sample)
        {
            if (sample.DateTime < MinDateTime)
            {
                MinDateTime = sample.DateTime;
            }

            if (sample.DateTime > MaxDateTime)
            {
                MaxDateTime = sample.DateTime;
            }
        }

        /// <summary>
        /// Přidá vzorek do seznamu.
        /// </summary>
        /// <param name="sample">Vzorek pro přidání.</param>
        public void Add(Sample sample)
        {
            if (sample == null)
            {
                throw new ArgumentNullException(nameof(sample));
            }

            list.Add(sample);
            // The first sample defines both bounds directly. Later samples only widen the range.
            if (list.Count == 1)
            {
                MinDateTime = sample.DateTime;
                MaxDateTime = sample.DateTime;
                return;
            }

            UpdateMinMaxDateTime(sample);
        }

        /// <summary>
        /// Seřazení podle času.
        /// </summary>
        public void SortByTime()
        {
            // Ties on time are broken by weight and then by flag index. Sorting leaves min/max
            // unchanged and does not move the cursor, so a walk in progress continues by position
            // over the reordered list.
            list.Sort(Sample.CompareByTime);
        }

        /// <summary>
        /// Seřazení podle hmotnosti.
        /// </summary>
        public void SortByWeight()
        {
            list.Sort(Sample.CompareByWeight);
        }

        /// <summary>
        /// Otočí zpět pořadí, v jakém se právě nacházely vzorky.
        /// </summary>
        public void Reverse()
        {
            list.Reverse();
        }

        /// <summary>
        /// Odstraní vzorek.
        /// </summary>
        /// <param name="index">Index odebíraného vzorku.</param>
        public void RemoveAt(int index)
        {
            // List.RemoveAt throws on an index outside the list. The cursor is not adjusted.
            list.RemoveAt(index);

            if (list.Count == 0)
            {
                Clear();
            }
            else
            {
                // The removed sample may have held an extreme date, so both bounds are rebuilt
                // from the remaining samples.
                ClearMinMaxDateTime();
                foreach (Sample sample in list)
                {
                    UpdateMinMaxDateTime(sample);
                }
            }
        }

        /// <summary>
        /// Odstraní vzorek s daným příznakem.
        /// </summary>
        /// <param name="index">Index odebíraného vzorku.</param>
        /// <param name="flag">Příznak odebíraného vzorku.</param>
        public void RemoveAt(int index, FlagItem flag)
        {
            // The range check is against the whole list; an out-of-range index is ignored without
            // an error.
            if (index < 0 || index >= list.Count)
            {
                return;
            }

            // With the ALL filter, index is a plain list position.
            if (flag.Index == FilterFlag.ALL)
            {
                RemoveAt(index);
                return;
            }

            // Otherwise index counts only samples whose FlagItem equals flag (the FlagItem ==
            // operator). For example, with flags [A, B, A], flag A and index 1: position 0 matches
            // and index drops to 0, position 1 is skipped, position 2 matches and is removed.
            int position = 0;
            First();
            while (Read())
            {
                if (Sample.FlagItem == flag)
                {
                    if (index == 0)
                    {
                        RemoveAt(position);
                        return;
                    }
                    else if (index < 0)
                    {
                        return;
                    }
                    else
                    {
                        index--;
                    }
                }

                // Counts every sample read, matching or not, because the unfiltered First/Read
                // visits the list in order. This gives the absolute position for RemoveAt.
                position++;
            }
        }

        /// <summary>
        /// Vyprázdní seznam.
        /// </summary>
        public void Clear()
        {
            list.Clear();
            ClearMinMaxDateTime();

            findPosition = -1;
        }

        /// <summary>
        /// Vrací počet záznamů v seznamu.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// The ALL, FLESHING_SCORE, CATEGORY, LIMIT and SEX filter codes match whole groups through
        /// the sample's Is...Flag predicates. A flag that is both a category and a fleshing-score
        /// flag and has a name matches by name. Any other flag needs an equal index.
        /// </summary>
        private static bool CheckFlag(FlagItem sampleFlag, FlagItem flag)
        {
            if (flag.Index == FilterFlag.ALL
                || (flag.Index == FilterFlag.FLESHING_SCORE && sampleFlag.IsFleshingScoreFlag)
                || (flag.Index == FilterFlag.CATEGORY && sampleFlag.IsCategoryFlag)
                || (flag.Index == FilterFlag.LIMIT && sampleFlag.IsLimitFlag)
                || (flag.Index == FilterFlag.SEX && sampleFlag.IsSexFlag))
            {
                return true;
            }
            else if (flag.IsCategoryFlag && flag.IsFleshingScoreFlag && !string.IsNullOrWhiteSpace(flag.Name))
            {
                return sampleFlag.Name.Equals(flag.Name);
            }
            else
            {
                return sampleFlag.Index == flag.Index;
            }
        }

        /// <summary>
        /// Nastaví se na první záznam seznamu s daným filtrem příznaků.
        /// </summary>
        public void First(FlagItem flag)
        {
            if (flag == null)
            {
                throw new ArgumentNullException(nameof(flag));
            }

            // Stays -1 when nothing matches, so the following Read returns false at once.
            findPosition = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (CheckFlag(list[i].FlagItem, flag))
                {
                    findPosition = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Nastaví se na první záznam seznamu.
        /// </summary>
        public void First()
        {
            First(new FlagItem(FilterFlag.ALL));
        }

        /// <summary>
        /// Posune se na další záznam seznamu s daným filtrem příznaků.
        /// </summary>
        private void Next(FlagItem flag)
        {
            // No effect once the walk has ended. Otherwise it steps past the current sample to the
            // next match, or sets -1 if none is left.
            if (findPosition >= 0)
            {
                findPosition++;
                while (findPosition < list.Count)
                {
                    if (CheckFlag(list[findPosition].FlagItem, flag))
                    {
                        break;
                    }

                    findPosition++;
                }

                if (findPosition >= list.Count)
                {
                    findPosition = -1;
                }
            }
        }

        /// <summary>
        /// Metoda Read vrací další hodnoty parametrů weight, date a time, pokud v seznamu ještě nejsou vyčteny všechny hodnoty s daným filtrem příznaků.
        /// </summary>
        public bool Read(FlagItem flag)
        {
            if (findPosition >= 0)
            {
                // Publishes the current sample before advancing. First uses its own filter for the
                // first match, and each later match uses the filter passed to Read, so callers
                // pass the same flag to both.
                Sample = list[findPosition];

                Next(flag);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Metoda Read vrací další hodnoty parametrů weight, date a time, pokud v seznamu ještě nejsou vyčteny všechny hodnoty.
        /// </summary>
        public bool Read()
        {
            return Read(new FlagItem(FilterFlag.ALL));
        }

        /// <summary>
        /// Načte hmotnosti vzorků z listu.
        /// </summary>
        public List<double> GetWeights(FlagItem flag)
        {
            // Walks the shared cursor, so any walk in progress is lost. Each float weight is
            // widened to double.
            List<double> weights = new List<double> { };

            First(flag);
            while (Read(flag))
            {
                weights.Add(Sample.Weight);
            }

            return weights;
        }

        /// <summary>
        /// Načte hmotnosti vzorků z listu.
        /// </summary>
        public List<double> GetWeights()
        {
            return GetWeights(new FlagItem(FilterFlag.ALL));
        }

        /// <summary>
        /// Only weights change, so the date range stays valid. Equal units return with the list
        /// untouched.
        /// </summary>
        public void Convert(WeightUnits oldUnits, WeightUnits newUnits)
        {
            if (oldUnits == newUnits)
            {
                return;
            }

            void convertRecord(Sample s)
            {
                s.Weight = (float)ConvertWeight.Convert(s.Weight, oldUnits, newUnits);
            }

            ModifyList(convertRecord);
        }

        public void MoveDecimalPoint(WeightUnits oldUnits, WeightUnits newUnits)
        {
            if (oldUnits == newUnits)
            {
                return;
            }

            // The kilogram–pound pairs are left as they are. Only other unit pairs shift the
            // decimal point.
            bool isNewUnitsLb = oldUnits == WeightUnits.KILOGRAM && newUnits == WeightUnits.POUND;
            bool isNewUnitsKg = oldUnits == WeightUnits.POUND && newUnits == WeightUnits.KILOGRAM;

            if (isNewUnitsLb || isNewUnitsKg)
            {
                return;
            }

            void convertRecord(Sample s)
            {
                s.Weight = s.Weight.MoveDecimalPoint(oldUnits, newUnits);
            }

            ModifyList(convertRecord);
        }

        /// <summary>
        /// The action runs on a clone, and the field is swapped to it only after every sample has
        /// been processed.
        /// </summary>
        private void ModifyList(Action<Sample> modifyAction)
        {
            List<Sample> newList = list.Clone();

            newList.ForEach(modifyAction);

            // Nastavení nového listu.
            list = newList;
        }

        /// <summary>
        /// Shifts every time by started minus MinDateTime, so the earliest sample lands on started.
        /// For example, min 08:00 and started 10:30 give an offset of +2:30 to each sample.
        /// </summary>
        public void SetWeighingStart(DateTime started)
        {
            if (started == MinDateTime)
            {
                return;
            }

            TimeSpan offset = started - MinDateTime;
            List<Sample> localList = this.list.Clone();
            // Clear resets the bounds and the cursor. Re-adding through Add rebuilds MinDateTime
            // and MaxDateTime from the shifted times.
            Clear();

            // Posunutí hodnot
            foreach (Sample item in localList)
            {
                item.DateTime += offset;
                Add(item);
            }
        }

        public void DivideWeights(float divideBy, WeightUnits units)
        {
            // A divisor of 1 would change nothing, and a divisor of 0 would divide by zero, so
            // both return early.
            if (divideBy == 1.0)
            {
                return;
            }

            if (divideBy == 0.0)
            {
                return;
            }

            List<Sample> localList = list.Clone();
            Clear();

            // Dělení vah.
            foreach (Sample item in localList)
            {
                // Each quotient is clamped to the range from units.MinWeight() to
                // units.MaxWeight(WeighingCapacity.HIGH). For example, 3.0 divided by 2 gives 1.5,
                // which is kept if it lies within that range.
                item.Weight /= divideBy;

                float min = (float)units.MinWeight();
                if (item.Weight < min)
                {
                    item.Weight = min;
                }

                float max = (float)units.MaxWeight(WeighingCapacity.HIGH);
                if (item.Weight > max)
                {
                    item.Weight = max;
                }

                // Add puts the samples back in their previous order and refreshes the date bounds,
                // which were reset by Clear.
                Add(item);
            }
        }
    }
}
