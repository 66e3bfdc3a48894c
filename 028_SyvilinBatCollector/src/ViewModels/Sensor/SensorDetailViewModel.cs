/*
 * Sensor detail page that shows the sensor's samples for the period and date range chosen in its
 * filter. Any property change on the filter rebuilds the list on a thread-pool thread from a
 * snapshot of the day, hour or week samples, then replaces FilteredData with a new collection.
 * When hour samples are added, the filter dates move to span them. The constructor subscribes to
 * the filter before seeding its range from the hour samples, so the seeding already produces the
 * first filtered list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public class SensorDetailViewModel : PageViewModel
    {
        #region Fields
        private SensorViewModel detail;
        private ObservableCollection<SensorDataViewModel> filteredData;

        private readonly SensorDetailFilterViewModel filterVm;
        #endregion

        #region Constructors

        public SensorDetailViewModel(PageModel model, SensorViewModel detail, SensorDetailFilterViewModel filterVm)
            : base(model)
        {
            this.filterVm = filterVm;

            Detail = detail ?? throw new ArgumentNullException(nameof(detail));

            filterVm.PropertyChanged += FilterVm_PropertyChanged;
            // Only the hour collection is watched; additions to the day or week collections do not
            // move the filter dates.
            Detail.HourSamples.CollectionChanged += HourSamples_CollectionChanged;

            // Created before the filter is seeded, so the property holds an empty collection until
            // the first pass finishes.
            FilteredData = new ObservableCollection<SensorDataViewModel>();
            DateFiltersInitialization();
        }
        #endregion

        #region Properties

        public SensorViewModel Detail
        {
            get => detail;

            private set => SetProperty(ref detail, value);
        }

        public SensorDetailFilterViewModel Filter => filterVm;

        public ObservableCollection<SensorDataViewModel> FilteredData
        {
            get => filteredData;
            set => SetProperty(ref filteredData, value);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Every filter property change triggers a new pass, not only changes to the dates and the
        /// period.
        /// </summary>
        private void FilterVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateFilteredData();
        }
        #endregion

        #region Private methods
        private void UpdateFilteredData()
        {
            if (!filterVm.FilterFrom.HasValue ||
                !filterVm.FilterTo.HasValue)
            {
                return;
            }

            // The samples are copied here, on the thread that adds them, as the pass must not
            // enumerate the live collection.
            var period = filterVm.Period;
            var selectedPeriodSamples = this.GetSelectedPeriodSamples().ToList();

            ThreadPool.QueueUserWorkItem((o) =>
            {
                // A pass reads the filter and swaps in its list under one lock, so the last pass to run shows the
                // latest filter. A pass whose period has changed since leaves it to the pass that change queued.
                lock (filterVm)
                {
                    if (period != filterVm.Period)
                        return;

                    DateTime from = filterVm.FilterFrom.Value.Date;
                    DateTime to = filterVm.FilterTo.Value.Date;

                    List<SensorDataViewModel> filteredData = new List<SensorDataViewModel>();

                    foreach (var sample in selectedPeriodSamples)
                    {
                        // Only date parts are compared, so both bounds are inclusive whole days.
                        // With from and to on the same day, samples at 00:00 and 23:59 of that day
                        // are kept, and one at 00:00 of the next day is not.
                        DateTime sampleGeneratedDate = ((TimeSample)sample.Sample).TimeStamp.Date;

                        if (DateTimeOffset.Compare(from, sampleGeneratedDate) <= 0 &&
                            DateTimeOffset.Compare(to, sampleGeneratedDate) >= 0)
                        {
                            filteredData.Add(sample);
                        }
                    }

                    // Replaces the collection instead of editing it, so bound views see one
                    // FilteredData change per pass.
                    FilteredData = new ObservableCollection<SensorDataViewModel>(filteredData);
                }
            });
        }

        private IEnumerable<SensorDataViewModel> GetSelectedPeriodSamples()
        {
            switch (filterVm.Period)
            {
                case DataPeriod.Day:
                    return Detail.DaySamples;
                case DataPeriod.Hour:
                    return Detail.HourSamples;
                case DataPeriod.Week:
                    return Detail.WeekSamples;
            }

            // A period without its own collection yields an empty list, so the page shows no rows.
            return new List<SensorDataViewModel>();
        }

        private void HourSamples_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removals, resets and other collection actions leave the filter dates alone.
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                return;
            }

            UpdateDateFilter();
        }

        private void UpdateDateFilter()
        {
            if (!Detail.HourSamples.Any())
            {
                return;
            }

            // FilterFrom comes from the last item and FilterTo from the first, which puts from
            // before to when the hour samples run newest first. Each assignment queues its own
            // filtering pass. Start and End are not touched, so FilterIsChanged is still judged
            // against the earlier range.
            this.filterVm.FilterFrom = ((TimeSample)Detail.HourSamples.LastOrDefault().Sample).TimeStamp.LocalDateTime;
            this.filterVm.FilterTo = ((TimeSample)Detail.HourSamples.FirstOrDefault().Sample).TimeStamp.LocalDateTime;
        }

        private void DateFiltersInitialization()
        {
            DateTime start = DateTimeOffset.Now.Date;
            DateTime end = start;

            if (Detail.HourSamples.Any())
            {
                // Uses the same last/first order as the date update; with no hour samples, both
                // ends are today's date. Setting Start and End makes the filter reset itself
                // first, and FilterFrom and FilterTo are then overwritten with the exact sample
                // times.
                start = ((TimeSample)Detail.HourSamples.LastOrDefault().Sample).TimeStamp.LocalDateTime;
                end = ((TimeSample)Detail.HourSamples.FirstOrDefault().Sample).TimeStamp.LocalDateTime;
            }

            this.filterVm.Start = start;
            this.filterVm.End = end;

            this.filterVm.FilterFrom = start;
            this.filterVm.FilterTo = end;
        }
        #endregion
    }
}
