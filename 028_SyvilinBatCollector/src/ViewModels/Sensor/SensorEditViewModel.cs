using System;
using System.Windows.Input;
using Communication.Contract.Wcf.DataContracts.Device;
using Syvilin.Bat.Collector.Repository.Sensor;
using Syvilin.Bat.Collector.Service_References.Modbus;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// Renames the selected sensor (a BAT2 Modbus scale through the service) or removes it (a scale is deactivated at
    /// the service); the cloud's device follows.
    /// </summary>
    public class SensorEditViewModel : ErrorValidationViewModel
    {
        private readonly Action closeAction;
        private readonly Action goToSectionMenuAction;
        private readonly SensorValidator validator;
        private readonly IModbusCommands deviceCommands;
        private readonly ISensorDataRepository repository;
        private readonly IWebApiCommands apiCommands;
        private string name;
        private ICommand saveCommand;
        private ICommand deleteCommand;
        private ICommand cancelCommand;

        public SensorEditViewModel(Action closeAction, Action goToSectionMenuAction, SensorsViewModel sensorsVm,
            SensorValidator validator, IModbusCommands deviceCommands, ISensorDataRepository repository, IWebApiCommands apiCommands)
        {
            this.apiCommands = apiCommands;
            this.closeAction = closeAction;
            this.goToSectionMenuAction = goToSectionMenuAction;
            this.validator = validator;
            this.deviceCommands = deviceCommands;
            this.repository = repository;
            // Falls back on the last selected sensor, so the page still has a sensor when the list
            // selection has been cleared.
            Sensor = sensorsVm.SelectedSensor ?? sensorsVm.PreviousSelectedSensor;
            name = Sensor?.Name;
            // The scale's version (which names it takes) comes with its configuration.
            if (Sensor is Bat2ModbusSensorViewModel scale)
                deviceCommands.GetDeviceConfigurationCommand()(scale.Gateway, (byte)scale.Address);
        }

        public SensorViewModel Sensor { get; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public ICommand SaveCommand => saveCommand ?? (saveCommand = new RelayCommand(Save));

        public ICommand DeleteCommand => deleteCommand ?? (deleteCommand = new RelayCommand(() =>
        {
            // The scale is deactivated at the service first, so a failure leaves the cloud and the
            // repository untouched. Other sensors skip this step.
            if (Sensor is Bat2ModbusSensorViewModel scale && !deviceCommands.DeactivateDeviceCommand()(scale.Gateway, new[] { scale.Uid }))
            {
                SetError("The scale was not removed.");
                return;
            }

            // The cloud is told of the removal before the sensor leaves the repository.
            apiCommands.SyncDevice(new DeviceNotification { Uid = Sensor.Uid, Action = DeviceAction.Delete });
            repository.DeleteSensor(Sensor);
            goToSectionMenuAction?.Invoke();
        }));

        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new RelayCommand(() => closeAction?.Invoke()));

        private void Save()
        {
            OnValidate();
            // The sensor itself is passed, so keeping its current name is not reported as a
            // duplicate.
            var error = validator.Validate(Sensor, Name);
            if (error != null)
            {
                SetError(error);
                return;
            }

            // A scale is renamed at the service first; if that fails, neither the local name nor
            // the cloud changes.
            if (Sensor is Bat2ModbusSensorViewModel scale && !deviceCommands.ChangeDeviceNameCommand()(scale.Gateway, (byte)scale.Address, Name))
            {
                SetError($"The scale was not renamed to '{Name}'.");
                return;
            }

            // The name is set on the sensor before the cloud sync and the repository update, so
            // both get the new name.
            Sensor.Name = Name;
            apiCommands.SyncDevice(new DeviceNotification { Uid = Sensor.Uid, Name = Name, Action = DeviceAction.Update });
            repository.AddOrUpdateSensor(Sensor);
            closeAction?.Invoke();
        }
    }
}
