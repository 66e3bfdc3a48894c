using Communication.Connectivity;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// A source of sensors (a Modbus gateway "host:port") as the service reports it.
    /// </summary>
    public class SourceDevice : ObservableObject
    {
        private bool connected;

        public SourceDevice(SourceType type, string address)
        {
            Type = type;
            Address = address;
        }

        public SourceType Type { get; }

        public string Address { get; }

        public bool Connected
        {
            get => connected;
            set => SetProperty(ref connected, value);
        }
    }
}
