/*
 * Loads the weighings of one flock definition between two dates from Program.Database and reduces
 * each run of consecutive same-day weighings to one weighing, exposed through WeighingList. The
 * ids from ReadWeighingIdList are grouped by the date of each weighing's earliest time, and each
 * group is then combined. A single weighing is kept as it is. Several weighings with samples are
 * merged into one sample list, and weighings with manual results get count-weighted averages per
 * flag. The list is built once in the constructor; DateToDay converts a date into the flock's day
 * number.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat1.Library.Device.Models.Weighing;

namespace Syvilin.Bat1.Ui
{
    public class Flock
    {
        private FlockDefinition definition;
        private DateTime fromDate;
        private DateTime toDate;
        private WeighingList weighingList;

        public FlockDefinition Definition => definition;
        public WeighingList WeighingList => weighingList;

        public Flock(FlockDefinition definition, DateTime fromDate, DateTime toDate)
        {
            this.definition = definition;
            this.fromDate = fromDate;
            this.toDate = toDate;
            LoadWeighingList(fromDate, toDate);
        }

        /// <summary>
        /// MinValue to MaxValue loads the flock's weighings over all dates.
        /// </summary>
        public Flock(FlockDefinition definition)
            : this(definition, DateTime.MinValue, DateTime.MaxValue)
        {
        }

        /// <summary>
        /// Only neighbouring ids are grouped, so the result follows the database order: dates D1,
        /// D1, D2, D1 give groups of 2, 1 and 1.
        /// </summary>
        private List<List<Weighing>> CreateUniqueDayWeighingList(List<long> idList)
        {
            var weighings = new List<Weighing>();
            var weighingList = new List<List<Weighing>>();
            var firstDateTime = DateTime.MinValue;

            foreach (var id in idList)
            {
                var weighing = Program.Database.LoadWeighing(id);

                // MinValue marks the first weighing, which always just starts the current group.
                if ((firstDateTime != DateTime.MinValue) && (firstDateTime.Date != weighing.GetMinDateTime().Date))
                {
                    // Chronologisch zueinander liegende Wiegungen in einem Unterfang speichern
                    weighingList.Add(weighings);
                    weighings = new List<Weighing>();
                    weighings.Add(weighing);
                }
                else
                {
                    weighings.Add(weighing);
                }

                firstDateTime = weighing.GetMinDateTime().Date;
            }

            // Adds the last group; an empty id list leaves weighings empty and returns no groups.
            if (weighings.Count > 0)
            {
                weighingList.Add(weighings);
            }

            return weighingList;
        }

        private WeighingList CreateAveragedWeighingList(List<List<Weighing>> dayUniqueWeighingList)
        {
            var list = new WeighingList();
            foreach (var dayWeighingList in dayUniqueWeighingList)
            {
                list.Add(AverageWeighingPerDay(dayWeighingList));
            }

            return list;
        }

        /// <summary>
        /// Durchschnitt einer Tageswiegung
        /// Jede Wiegung wird auf die selben Einheiten umgerechnet, danach wird der Durchschnitt gebildet
        /// </summary>
        private Weighing AverageWeighingPerDay(IReadOnlyList<Weighing> list)
        {
            // Renames the loaded weighing's file to the flock name in place and returns that same
            // object.
            if (list.Count == 1)
            {
                list[0].WeighingData.File.RenameUnicode(definition.Name);
                return list[0];
            }

            var dayWeighingList = new WeighingList();
            foreach (var weighing in list)
            {
                dayWeighingList.Add(weighing);
            }

            // Converts every weighing of the group to the first entry of UnitsList before their
            // values are combined.
            dayWeighingList.ChangeUnits(dayWeighingList.UnitsList[0]);

            var firstWeighing = dayWeighingList.List[0];
            // Renames the first weighing's file to the flock name plus the group size, such as
            // "North (3)"; both result paths carry this name.
            firstWeighing.WeighingData.File.RenameUnicode(definition.Name + " (" + dayWeighingList.List.Count + ")");
            if (dayWeighingList.ContainsManualResults == false)
            {
                var sampleList = new SampleList();
                foreach (var weighing in dayWeighingList.List)
                {
                    var localList = weighing.WeighingData.SampleList;
                    // Rewinds each sample reader before its samples are copied into the combined
                    // list.
                    localList.First();

                    while (localList.Read())
                    {
                        sampleList.Add(localList.Sample);
                    }
                }

                // The merged weighing gets id -1 and reuses the first weighing's result type,
                // source, file and scale configuration.
                var automaticWeighingResults =
                    new WeighingData(-1, firstWeighing.WeighingData.ResultType, firstWeighing.WeighingData.RecordSource, firstWeighing.WeighingData.File, sampleList, firstWeighing.WeighingData.ScaleConfig, "");
                var averageWeighing = new Weighing(automaticWeighingResults);
                return averageWeighing;
            }

            var results = GetStatisticsFromManualWeighings(dayWeighingList);
            // Manual results carry no samples, so a new scale configuration and a one-file list in
            // the common units hold the averaged statistics.
            var unit = new ScaleConfig(dayWeighingList.UnitsList[0]);
            var file = new File("A", "", new FileConfig(unit));
            file.RenameUnicode(firstWeighing.WeighingData.File.Name);
            unit.FileList = new FileList { file };
            var manualWeighingResults =
                new WeighingData(-1, ResultType.ManualResults, RecordSource.Database, file, null, unit, "");
            var manualAverageWeighing = new Weighing(manualWeighingResults, new WeighingResults(results));

            return manualAverageWeighing;
        }

        /// <summary>
        /// For each flag except Total, sums the counts and count times average over the weighings
        /// that have that flag: 10 at 2.0 and 30 at 2.4 give a count of 40 and an average of 2.3.
        /// The other statistics are stored as zero and stamped with the first weighing's earliest
        /// time.
        /// </summary>
        private List<StatisticResult> GetStatisticsFromManualWeighings(WeighingList dayWeighingList)
        {
            var results = new List<StatisticResult>();

            foreach (var flag in dayWeighingList.FlagList)
            {
                if (flag.Index != FlagIndex.Total)
                {
                    float average = 0;
                    var count = 0;
                    foreach (var weighing in dayWeighingList.List)
                    {
                        var flagItem = weighing.WeighingResults.GetResult(flag);
                        if (flagItem != null)
                        {
                            count += flagItem.Count;
                            average += (flagItem.Count * flagItem.ExactAverage);
                        }
                    }

                    average /= count;
                    results.Add(new StatisticResult(flag, count, average, 0, 0, 0, dayWeighingList.List[0].GetMinDateTime()));
                }
            }

            return results;
        }

        private void LoadWeighingList(DateTime fromDate, DateTime toDate)
        {
            var idList = Program.Database.ReadWeighingIdList(definition, fromDate, toDate);
            var dayUniqueWeighingList = CreateUniqueDayWeighingList(idList);
            weighingList = CreateAveragedWeighingList(dayUniqueWeighingList);
        }

        /// <summary>
        /// Returns 0 when the flock has no files. Otherwise it adds the days since Started to
        /// StartedDay, so StartedDay 10 and a date five days after the start give 15; results below
        /// 0 are clamped to 0.
        /// </summary>
        public int DateToDay(DateTime dateTime)
        {
            if (definition.FlockFileList.Count == 0)
            {
                return 0;
            }

            var dayDiff = dateTime.Date - definition.Started.Date;
            var day = definition.StartedDay + (int) dayDiff.TotalDays;
            return day < 0 ? 0 : day;
        }
    }
}
