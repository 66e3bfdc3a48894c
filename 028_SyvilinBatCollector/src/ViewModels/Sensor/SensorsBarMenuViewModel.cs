using System;
using System.Windows.Input;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Mvvm.Observable;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    /// <summary>
    /// The sensors page's bar menu, also the sensors' card on the home page: the connected sensors, the way to
    /// the sensors page and to adding a sensor.
    /// </summary>
    public class SensorsBarMenuViewModel : ObservableObject
    {
        private ICommand switchToDetailCommand;
        private ICommand addSensorCommand;
        private readonly Action switchToDetailAction;
        private readonly Action addSensorAction;

        public SensorsBarMenuViewModel(Action switchToDetailAction, Action addSensorAction, ISensorsWatcher watcher)
        {
            this.switchToDetailAction = switchToDetailAction;
            this.addSensorAction = addSensorAction;
            Watcher = watcher;
        }

        public StockIcon Icon => StockIcon.Sensor;

        public ISensorsWatcher Watcher { get; }

        public ICommand SwitchToDetailCommand => switchToDetailCommand ?? (switchToDetailCommand = new RelayCommand(() => switchToDetailAction?.Invoke()));

        public ICommand AddSensorCommand => addSensorCommand ?? (addSensorCommand = new RelayCommand(() => addSensorAction?.Invoke()));
    }
}
