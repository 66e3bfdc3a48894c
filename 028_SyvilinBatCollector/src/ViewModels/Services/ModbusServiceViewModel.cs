/*
 * Service view model that tracks the Modbus sensors service under that service's own published
 * name.
 */
using ModbusSensors.Service;

namespace Syvilin.Bat.Collector.ViewModels.Services
{
    public class ModbusServiceViewModel : ServiceBaseViewModel
    {
        #region Constructors

        public ModbusServiceViewModel() : base(ModbusSensorsService.Name) { }

        #endregion
    }
}
