/*
 * Repository sensor view model whose sensor type is fixed to Co2.
 */
using Syvilin.Bat.Collector.Models.Enums;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public class Co2SensorViewModel : RepositorySensorViewModel
    {
        #region Constructors

        public Co2SensorViewModel() : base(SensorType.Co2) { }

        #endregion
    }
}
