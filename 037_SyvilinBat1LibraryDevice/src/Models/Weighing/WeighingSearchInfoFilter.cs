/*
 * Filters a list of weighing summaries by date range, file name and scale name, and offers
 * distinct, sorted file and scale names to choose filters from. Load must run before Execute,
 * because Execute iterates the list that Load stores. Execute rebuilds FilteredInfoList from
 * scratch using the filter values set at that moment. Dates are kept as whole days, and the
 * extreme values set in the constructor mean no limit.
 */
using System;
using System.Collections.Generic;

namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    public class WeighingSearchInfoFilter
    {
        private List<WeighingSearchInfo> weighingInfoList;
        private readonly List<WeighingSearchInfo> filteredInfoList;
        private readonly List<string> filesList;
        private readonly List<string> scalesList;

        private string fileFilter;
        private string scaleFilter;
        private DateTime minDateFilter;
        private DateTime maxDateFilter;

        public List<WeighingSearchInfo> FilteredInfoList
        {
            get { return filteredInfoList; }
        }

        public List<string> FilesList
        {
            get { return filesList; }
        }

        public List<string> ScalesList
        {
            get { return scalesList; }
        }

        public string FileFilter
        {
            get { return fileFilter; }
            set { fileFilter = value; }
        }

        public string ScaleFilter
        {
            get { return scaleFilter; }
            set { scaleFilter = value; }
        }

        public DateTime MinDateFilter
        {
            // Both the getter and the setter drop the time part, so every comparison is by
            // calendar day.
            get { return minDateFilter.Date; }
            set { minDateFilter = value.Date; }
        }

        public DateTime MaxDateFilter
        {
            get { return maxDateFilter.Date; }
            set { maxDateFilter = value.Date; }
        }

        public void Load(List<WeighingSearchInfo> weighingInfoList)
        {
            this.weighingInfoList = weighingInfoList;
            // Until Execute runs, the filtered list holds every loaded entry.
            filteredInfoList.AddRange(weighingInfoList);

            filesList.Clear();
            scalesList.Clear();
            foreach (WeighingSearchInfo weighingInfo in weighingInfoList)
            {
                // The Exists checks keep each name once, and both lists are then sorted with the
                // default string comparer.
                if (!filesList.Exists(s => s == weighingInfo.fileName))
                    filesList.Add(weighingInfo.fileName);
                if (!scalesList.Exists(s => s == weighingInfo.scaleName))
                    scalesList.Add(weighingInfo.scaleName);
            }

            filesList.Sort();
            scalesList.Sort();
        }

        public void Execute()
        {
            filteredInfoList.Clear();

            foreach (WeighingSearchInfo weighingInfo in weighingInfoList)
            {
                // An entry is dropped only when it ends before the minimum day, so overlap counts:
                // with minimum day 10, a weighing from day 8 to day 12 is kept.
                if (MinDateFilter != DateTime.MinValue.Date &&
                    weighingInfo.maxDateTime.Date < MinDateFilter)
                    continue;

                // Likewise, an entry is dropped only when it starts after the maximum day.
                if (MaxDateFilter != DateTime.MaxValue.Date &&
                    weighingInfo.minDateTime.Date > MaxDateFilter)
                    continue;

                // A null filter matches every file; otherwise the name must match exactly under
                // ordinal string equality.
                if (FileFilter != null && weighingInfo.fileName != FileFilter) continue;

                if (ScaleFilter != null && weighingInfo.scaleName != ScaleFilter) continue;
                
                filteredInfoList.Add(weighingInfo);
            }
        }

        public WeighingSearchInfoFilter()
        {
            filteredInfoList = new List<WeighingSearchInfo>();
            filesList = new List<string>();
            scalesList = new List<string>();
            // These extreme dates act as the no-limit markers that Execute checks for.
            minDateFilter = DateTime.MinValue.Date;
            maxDateFilter = DateTime.MaxValue.Date;
        }
    }
}
