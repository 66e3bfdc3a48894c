/*
 * Repository sensor view model whose sensor type is fixed to Hydrometer.
 */
using Syvilin.Bat.Collector.Models.Enums;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public class HumiditySensorViewModel : RepositorySensorViewModel
    {
        #region Constructors

        public HumiditySensorViewModel() : base(SensorType.Hydrometer) { }

        #endregion
    }
}
