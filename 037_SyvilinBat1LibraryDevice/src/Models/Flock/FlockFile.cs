/*
 * Pairs a file name with a From–To time range and supplies an ordering for sorting such entries.
 */
using System;

namespace Syvilin.Bat1.Library.Device.Models.Flock
{
    public struct FlockFile
    {
        public string FileName { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public FlockFile(string fileName, DateTime from, DateTime to)
        {
            FileName = fileName;
            From = from;
            To = to;
        }

        /// <summary>
        /// Orders by From, then by file name using culture-sensitive string.Compare, then by To, so
        /// entries with the same start are grouped by name; the signature fits
        /// Comparison&lt;FlockFile&gt; for List.Sort.
        /// </summary>
        public static int CompareByFrom(FlockFile x, FlockFile y)
        {
            int compareValue = DateTime.Compare(x.From, y.From);
            if (compareValue != 0) return compareValue;

            compareValue = string.Compare(x.FileName, y.FileName);
            if (compareValue != 0) return compareValue;

            return DateTime.Compare(x.To, y.To);
        }
    }
}
