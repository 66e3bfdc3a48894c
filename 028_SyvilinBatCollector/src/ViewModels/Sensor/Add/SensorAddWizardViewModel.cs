using System;
using System.Windows.Input;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Sensor.Add
{
    /// <summary>
    /// The add-sensor wizard: checks the chosen sensor's name (when it has one), adds it and closes.
    /// </summary>
    public class SensorAddWizardViewModel : PageViewModel
    {
        /// <summary>
        /// Invoked only after the sensor was added; Cancel calls it too. Either command does
        /// nothing when it is null.
        /// </summary>
        private readonly Action closeWizardAction;
        private readonly SensorValidator validator;
        private ICommand finishCommand;
        private ICommand cancelCommand;

        public SensorAddWizardViewModel(PageModel model, Action closeWizardAction, AddSensorViewModel contentVm,
            SensorsViewModel sensorsVm, SensorValidator validator)
            : base(model)
        {
            this.closeWizardAction = closeWizardAction;
            this.validator = validator;
            Content = contentVm;
        }

        public AddSensorViewModel Content { get; }

        public ICommand FinishCommand => finishCommand ?? (finishCommand = new RelayCommand(() =>
        {
            OnValidate();
            var sensor = Content.SelectedSensor;
            // Choosing no sensor is an error. A sensor that has no name yet is added without
            // checking a name.
            var error = sensor == null ? "Choose a sensor." : sensor.Name == null ? null : validator.Validate(sensor, sensor.Name);
            if (error != null)
            {
                SetError(error);
                return;
            }

            // A failed add keeps the wizard open and shows the sensor's uid in the error.
            if (!Content.Add())
            {
                SetError($"The sensor {sensor.Uid} was not activated.");
                return;
            }

            closeWizardAction?.Invoke();
        }));

        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new RelayCommand(() => closeWizardAction?.Invoke()));
    }
}
