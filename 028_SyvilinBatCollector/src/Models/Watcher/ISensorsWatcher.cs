/*
 * Exposes the known sources, the connected sensors and the active sensors, and raises
 * SensorsStateChanged with a flag when the sensors' connection state changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syvilin.Bat.Collector.ViewModels.Sensor;

namespace Syvilin.Bat.Collector.Models.Watcher
{
    public interface ISensorsWatcher
    {
        ObservableCollection<SourceDevice> Sources { get; }

        ObservableCollection<SensorViewModel> ConnectedSensors { get; }

        IEnumerable<SensorViewModel> ActivatedSensors { get; }

        event EventHandler<bool> SensorsStateChanged;
    }
}
