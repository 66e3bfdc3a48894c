using System.Linq;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// Checks a new name of a sensor: not empty, not another sensor's, and for a BAT2 scale one its version takes.
    /// </summary>
    public class SensorValidator
    {
        private readonly SensorsViewModel sensorsVm;

        public SensorValidator(SensorsViewModel sensorsVm)
        {
            this.sensorsVm = sensorsVm;
        }

        /// <summary>
        /// The error of the name, null when it is valid.
        /// </summary>
        public string Validate(SensorViewModel sensor, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return "The name is empty.";
            if (sensorsVm.Sensors.Any(s => s != sensor && s.Name == name))
                return $"A sensor named '{name}' exists.";
            if (sensor is Bat2SensorViewModel scale && !scale.IsBat2ScaleNameValid(name))
                return Bat2SensorViewModel.GetErrorMessageForBadBat2CableName(scale.Version);
            return null;
        }
    }
}
