using Syvilin.Bat.Common.Sample.Base;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// One row of sensor history: the sample, its low and high limits and whether it was saved in
    /// the cloud.
    /// </summary>
    public class SensorDataViewModel : ObservableObject
    {
        #region Fields
        private TimeStampedSample lowLimit;
        private TimeStampedSample highLimit;
        private TimeStampedSample sample;
        private bool savedInCloud;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the low limit sample.
        /// </summary>
        public TimeStampedSample LowLimit
        {
            get => lowLimit;

            set => SetProperty(ref lowLimit, value);
        }

        /// <summary>
        /// Gets or sets the high limit sample.
        /// </summary>
        public TimeStampedSample HighLimit
        {
            get => highLimit;

            set => SetProperty(ref highLimit, value);
        }

        /// <summary>
        /// Gets or sets the sample.
        /// </summary>
        public TimeStampedSample Sample
        {
            get => sample;

            set => SetProperty(ref sample, value);
        }

        public bool SavedInCloud
        {
            get => savedInCloud;

            set => SetProperty(ref savedInCloud, value, "SavedInCloud");
        }
        #endregion
    }
}
