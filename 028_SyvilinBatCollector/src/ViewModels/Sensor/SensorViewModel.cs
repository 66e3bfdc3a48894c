using System;
using System.Collections.ObjectModel;
using System.Linq;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// Base of every sensor: its uid at the service, name, state and its samples by hour, day and week (newest
    /// first; each period keeps its latest sample of each kind).
    /// </summary>
    public abstract class SensorViewModel : ObservableObject
    {
        private string uid;
        private string name;
        private SensorState state;
        private SensorConnection connection;

        protected SensorViewModel(SensorType type)
        {
            Type = type;
        }

        public SensorType Type { get; }

        public string Uid
        {
            get => uid;
            set => SetProperty(ref uid, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public SensorState State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        public SensorConnection Connection
        {
            get => connection;
            set => SetProperty(ref connection, value);
        }

        public ObservableCollection<SensorDataViewModel> HourSamples { get; } = new ObservableCollection<SensorDataViewModel>();

        public ObservableCollection<SensorDataViewModel> DaySamples { get; } = new ObservableCollection<SensorDataViewModel>();

        public ObservableCollection<SensorDataViewModel> WeekSamples { get; } = new ObservableCollection<SensorDataViewModel>();

        public void AddSample(TimeStampedSample sample)
        {
            Add(HourSamples, sample, t => new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0));
            Add(DaySamples, sample, t => t.Date);
            // Weeks start on Monday.
            Add(WeekSamples, sample, t => t.Date.AddDays(-(((int)t.DayOfWeek + 6) % 7)));
        }

        private static void Add(ObservableCollection<SensorDataViewModel> samples, TimeStampedSample sample, Func<DateTime, DateTime> period)
        {
            var start = period(sample.TimeStamp.LocalDateTime);
            // A newer sample of the same kind and period is kept; an older one, or one as old, is replaced.
            var same = samples.FirstOrDefault(d => d.Sample.GetType() == sample.GetType() && period(d.Sample.TimeStamp.LocalDateTime) == start);
            if (same != null)
            {
                if (same.Sample.TimeStamp > sample.TimeStamp)
                    return;
                samples.Remove(same);
            }

            var index = 0;
            while (index < samples.Count && samples[index].Sample.TimeStamp > sample.TimeStamp)
                index++;
            samples.Insert(index, new SensorDataViewModel { Sample = sample });
        }
    }
}
