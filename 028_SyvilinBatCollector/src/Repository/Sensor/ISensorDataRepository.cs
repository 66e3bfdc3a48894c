using System.Collections.Generic;
using Syvilin.Bat.Collector.ViewModels.Sensor;

namespace Syvilin.Bat.Collector.Repository.Sensor
{
    /// <summary>
    /// Represent a descriptions of actions for sensors repository.
    /// </summary>
    public interface ISensorDataRepository
    {
        /// <summary>
        /// Returns all stored sensors.
        /// </summary>
        /// <returns>
        /// Collection of sensors.
        /// </returns>
        IEnumerable<SensorViewModel> GetSensors();

        /// <summary>
        /// Adds new or updates existing sensor.
        /// </summary>
        /// <param name="sensor">
        /// The sensor to be stored.
        /// </param>
        void AddOrUpdateSensor(SensorViewModel sensor);

        /// <summary>
        /// Deletes sensor from repository.
        /// </summary>
        /// <param name="sensor">
        /// Sensor to be deleted.
        /// </param>
        void DeleteSensor(SensorViewModel sensor);

        /// <summary>
        /// Adds new or updates existing source.
        /// </summary>
        /// <param name="source">
        /// The source to be stored.
        /// </param>
        void AddOrUpdateSource(SourceDevice source);

        /// <summary>
        /// Deletes source from repository.
        /// </summary>
        /// <param name="source">
        /// Source to be deleted.
        /// </param>
        void DeleteSource(SourceDevice source);
    }
}
