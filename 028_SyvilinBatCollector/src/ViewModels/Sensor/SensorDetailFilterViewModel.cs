/*
 * Date and period filter for the sensor detail page, which handles its own property changes. A new
 * Start or End resets the filter to whole days of that range with the hourly period. A change to
 * either filter date or to the period recomputes FilterIsChanged. The owner sets Start and End, so
 * that range is what the filter returns to on reset.
 */
using System;
using System.ComponentModel;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.ViewModels.Helper;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public class SensorDetailFilterViewModel : FilterViewModel
    {
        #region Fields
        private DateTime? filterFrom;
        private DateTime? filterTo;

        private DateTime start;
        private DateTime end;

        private DataPeriod period;
        private const DataPeriod DEFAULT_PERIOD = DataPeriod.Hour;
        #endregion

        public SensorDetailFilterViewModel(DateTimeOffset from, DateTimeOffset to)
        {
            this.Start = from.DateTime;
            this.End = to.DateTime;

            // Subscribing after Start and End are set means construction does not reset the
            // filter, so the filter dates stay null until a later change.
            this.PropertyChanged += SensorDetailFilterViewModel_PropertyChanged;
        }

        #region Public methods
        public DataPeriod Period
        {
            get => period;

            set => SetProperty(ref period, value);
        }

        public DateTime Start
        {
            get => start;

            set => SetProperty(ref start, value);
        }

        public DateTime End
        {
            get => end;

            set => SetProperty(ref end, value);
        }

        public DateTime? FilterFrom
        {
            get => filterFrom;

            set => SetProperty(ref filterFrom, value);
        }

        public DateTime? FilterTo
        {
            get => filterTo;

            set => SetProperty(ref filterTo, value);
        }
        #endregion

        #region Protected methods
        protected override void ResetFilter()
        {
            // Drops the time of day, so a Start at 14:30 gives a FilterFrom at midnight of that
            // day. Each of the three assignments raises its own change, so the flag is final only
            // after Period is set.
            this.FilterFrom = new DateTime(this.Start.Year, this.Start.Month, this.Start.Day);
            this.FilterTo = new DateTime(this.End.Year, this.End.Month, this.End.Day);

            this.Period = DEFAULT_PERIOD;
        }
        #endregion

        #region Private methods
        private void SensorDetailFilterViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(Start)) || e.PropertyName.Equals(nameof(End)))
            {
                ResetFilter();
                return;
            }
            if (e.PropertyName.Equals(nameof(FilterFrom))
                || e.PropertyName.Equals(nameof(FilterTo))
                || e.PropertyName.Equals(nameof(Period)))
            {
                UpdateFilterChangeFlag();
            }
        }

        private void UpdateFilterChangeFlag()
        {
            if (!FilterFrom.HasValue || !FilterTo.HasValue)
            {
                return;
            }

            // The filter counts as unchanged only when both dates fall on the Start and End days
            // and the period is Hour, which is the state ResetFilter leaves.
            FilterIsChanged = !(DateTime.Compare(FilterFrom.Value.Date, Start.Date) == 0 &&
                               DateTime.Compare(FilterTo.Value.Date, End.Date) == 0 &&
                               Period == DataPeriod.Hour);
        }
        #endregion
    }
}
