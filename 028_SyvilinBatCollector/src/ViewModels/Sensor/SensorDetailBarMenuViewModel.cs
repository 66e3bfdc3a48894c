/*
 * Bar menu entry for a sensor detail page. It shows the fixed sensor icon, keeps the sensor it
 * belongs to, and exposes a command that runs the edit callback supplied at construction.
 */
using System;
using System.Windows.Input;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Mvvm.Observable;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public class SensorDetailBarMenuViewModel : ObservableObject
    {
        #region Fields
        private readonly Action editSensorAction;
        private ICommand showEditSensorCommand;
        #endregion

        #region Constructors

        public SensorDetailBarMenuViewModel(SensorViewModel detail, Action editSensorAction)
        {
            this.editSensorAction = editSensorAction;
            Detail = detail;
        }
        #endregion

        public StockIcon Icon => StockIcon.Sensor;

        /// <summary>
        /// Gets or sets the sensor detail that belongs to this bar.
        /// </summary>
        public SensorViewModel Detail { get; private set; }

        #region Commands

        /// <summary>
        /// Created on first access and reused after that; it can always execute, so nothing in this
        /// class ever disables the edit button.
        /// </summary>
        public ICommand ShowEditSensorCommand => showEditSensorCommand ?? (showEditSensorCommand = new RelayCommand
            (
                ()=> this.editSensorAction.Invoke(),
                () => true            
            ));
        #endregion
    }
}
