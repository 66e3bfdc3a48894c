using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.ViewModels.Helper;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// The sensors list's filter by sensor type and state; All passes every sensor.
    /// </summary>
    public class SensorFilterViewModel : FilterViewModel
    {
        private SensorType type = SensorType.All;
        private SensorState state = SensorState.All;

        /// <summary>
        /// Every set recomputes FilterIsChanged, even when the value is unchanged.
        /// </summary>
        public SensorType Type
        {
            get => type;
            set
            {
                SetProperty(ref type, value);
                UpdateFilterChangeFlag();
            }
        }

        public SensorState State
        {
            get => state;
            set
            {
                SetProperty(ref state, value);
                UpdateFilterChangeFlag();
            }
        }

        /// <summary>
        /// Each criterion left at All passes every sensor, so the default filter matches all of
        /// them.
        /// </summary>
        public bool Matches(SensorViewModel sensor) =>
            (Type == SensorType.All || sensor.Type == Type) && (State == SensorState.All || sensor.State == State);

        protected override void ResetFilter()
        {
            // Each setter recomputes the flag, so after both sets FilterIsChanged is false.
            Type = SensorType.All;
            State = SensorState.All;
        }

        private void UpdateFilterChangeFlag()
        {
            // True as soon as either criterion is narrowed.
            FilterIsChanged = Type != SensorType.All || State != SensorState.All;
        }
    }
}
