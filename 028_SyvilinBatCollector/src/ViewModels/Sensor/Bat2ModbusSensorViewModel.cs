/*
 * Bat2 sensor view model for the Modbus scale type. It adds the gateway and address it was built
 * with, and both are set once through private setters that use SetProperty.
 */
using Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums;
using Syvilin.Bat.Collector.Models.Enums;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public class Bat2ModbusSensorViewModel : Bat2SensorViewModel
    {
        private string gateway;
        private int address;

        public Bat2ModbusSensorViewModel(string gateway, int address) : base(ScaleType.Bat2Modbus)
        {
            Gateway = gateway;
            Address = address;
        }

        public string Gateway
        {
            get => this.gateway;

            private set => this.SetProperty(ref this.gateway, value);
        }

        public int Address
        {
            get => this.address;

            private set => this.SetProperty(ref this.address, value);
        }
    }
}
