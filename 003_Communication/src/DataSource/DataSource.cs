using System;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Base;

namespace Communication.DataSource
{
    /// <summary>
    /// A device that reports samples.
    /// </summary>
    public interface IDataSource
    {
        string Id { get; }

        event EventHandler<object> NewSourceData;
    }

    /// <summary>
    /// Id and Type are fixed at construction.
    /// </summary>
    public abstract class DataSource : IDataSource
    {
        protected DataSource(string id, DeviceType type)
        {
            Id = id;
            Type = type;
        }

        public string Id { get; }

        public DeviceType Type { get; }

        public event EventHandler<object> NewSourceData;

        /// <summary>
        /// Subclasses report each sample they read through NewSourceData, with this source as the
        /// sender.
        /// </summary>
        protected void DataRead(TimeSample sample)
        {
            NewSourceData?.Invoke(this, sample);
        }
    }
}
