using System;
using Communication.Connectivity;
using Communication.Contract.Wcf.DataContracts;
using Communication.Contract.Wcf.DataContracts.Device.Configuration;
using Syvilin.Bat.Collector.ViewModels.Sensor;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Base;

namespace Syvilin.Bat.Collector.Service_References
{
    /// <summary>
    /// Each call identifies the target hardware device by its DeviceIdentification.
    /// </summary>
    public interface IHardwareDeviceConfiguration
    {
        void Configuration(Syvilin.Bat.Collector.Models.DeviceIdentification device, DeviceConfiguration configuration);
        void Name(Syvilin.Bat.Collector.Models.DeviceIdentification device, string name);
        void Version(Syvilin.Bat.Collector.Models.DeviceIdentification device, Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums.DeviceVersion version);
    }

    public interface IHardwareDevices : IHardwareDeviceConfiguration
    {
        /// <summary>
        /// There are two overloads: one works on a whole source of a given SourceType, the other on
        /// a single sensor addressed by device type, source and UID.
        /// </summary>
        void ConnectDevice(SourceType sourceType, string deviceSource);

        void ConnectDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string sensorUid);

        void DisconnectDevice(SourceType sourceType, string source);

        void DisconnectDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string deviceId);

        /// <summary>
        /// Disconnects every device of the given source type at once.
        /// </summary>
        void DisconnectDevices(SourceType sourceType);

        void ActivateDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string deviceId);

        void DeactivateDevice(Syvilin.Bat.Common.DeviceType deviceType, string source, string deviceId);

        /// <summary>
        /// Delivers one sample read from the hardware.
        /// </summary>
        void SampleRead(TimeSample sample);
    }
}
