/*
 * Declares Modbus commands as factories. Each method returns a delegate that the caller invokes
 * with port or source strings, byte device addresses, a name or communication parameters, and the
 * delegate returns a bool. IModbusCommands adds commands for sources, COM port scans, device
 * activation and port parameters to the name and configuration commands. ScanProgress reports a
 * scan's progress.
 */
using System;
using System.Collections.Generic;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums;
using Syvilin.Bat.Modbus.Common.Parameters;
using Syvilin.Bat.Collector.Models;
using Syvilin.Bat.Collector.ViewModels.Sensor;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Co2;
using Syvilin.Bat.Common.Sample.Humidity;
using Syvilin.Bat.Common.Sample.Temperature;
using Syvilin.Bat.Common.Sample.Weight;

namespace Syvilin.Bat.Collector.Service_References.Modbus
{
    public interface IDeviceConfigurationCommands
    {
        Func<string, byte, bool> GetDeviceNameCommand();

        Func<string, byte, string, bool> ChangeDeviceNameCommand();

        Func<string, byte, bool> GetDeviceConfigurationCommand();
    }

    public interface IModbusCommands : IDeviceConfigurationCommands
    {
        Func<string, bool> AddSourceCommand();

        Func<string, bool> RemoveSourceCommand();

        /// <summary>
        /// The delegate takes the port names and the device addresses to scan as two sequences.
        /// </summary>
        Func<IEnumerable<string>, IEnumerable<byte>, bool> ScanComPortCommand();

        Func<string, IEnumerable<string>, bool> ActivateDeviceCommand();

        Func<string, IEnumerable<string>, bool> DeactivateDeviceCommand();

        Func<string, CommunicationParameters, bool> ChangeCommunicationParamsForPort();

        /// <summary>
        /// The progress (0-100) of a scan, as the service tells it.
        /// </summary>
        event EventHandler<double> ScanProgress;
    }
}
