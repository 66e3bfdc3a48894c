using System;
using Syvilin.Bat.Collector.Service_References.Modbus;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Bat.Collector.ViewModels.Services;
using Utilities.Timer;

namespace Syvilin.Bat.Collector.Service_References.Watchers
{
    /// <summary>
    /// Watches the Modbus sensors service: its view model follows its state, and its Modbus and cloud clients
    /// connect when it runs and disconnect when it stops.
    /// </summary>
    public class ModbusServiceWatcher : SystemServiceWatcher
    {
        public ModbusServiceWatcher(ModbusServiceViewModel serviceViewModel, ISystemServiceController serviceController,
            ModbusConnectionCommands modbusCommands, WebApiCommands webApiCommands, Func<ITimer> timerFactory = null)
            : base(serviceViewModel, serviceController, timerFactory)
        {
            AddService(modbusCommands.Address, modbusCommands);
            AddService(webApiCommands.Address, webApiCommands);
        }
    }
}
