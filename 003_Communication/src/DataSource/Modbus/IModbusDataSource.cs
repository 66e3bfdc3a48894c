using System;

namespace Communication.DataSource.Modbus
{
    /// <summary>
    /// A device at a Modbus address, read periodically while activated.
    /// </summary>
    public interface IModbusDataSource : IDataSource, IDisposable
    {
        byte Address { get; }

        void Activate();

        void Deactivate();
    }

    public enum Bat2RequestMethod
    {
        Get,
        Set
    }

    public enum Bat2Request
    {
        Version,
        ScaleName,
        Configuration,
        SavingParameters,
        Flock,
        StartWeighing,
        StopWeighing,
        PauseWeighing,
        WeighingStatus,
        WeighingParameters
    }
}
