/*
 * Mutable struct of search fields for a weighing: id, date range, file and scale names, sorting
 * mode and note.
 */
using System;
using Bat1.Config;

namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    public struct WeighingSearchInfo
    {
        public long id;
        public DateTime minDateTime;
        public DateTime maxDateTime;
        public string fileName;
        public string scaleName;
        public SortingMode SortingMode;
        public string note;
    }
}
