using System;
using System.Windows.Input;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Mvvm.Observable;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.ViewModels.Cloud
{
    /// <summary>
    /// The cloud page's bar menu, also the cloud's card on the home page: connected or not, and the way to the
    /// cloud page.
    /// </summary>
    public class CloudBarMenuViewModel : ObservableObject
    {
        private readonly Action switchToDetailAction;
        private ICommand switchToDetailCommand;
        private bool isConnected;

        public CloudBarMenuViewModel(Action switchToDetailAction, IConnectionWatcher watcher)
        {
            this.switchToDetailAction = switchToDetailAction;
            watcher.CloudConnectionChanged += (sender, connected) => IsConnected = connected;
        }

        public StockIcon Icon => StockIcon.CloudUpload;

        public bool IsConnected
        {
            get => isConnected;
            private set => SetProperty(ref isConnected, value);
        }

        public ICommand SwitchToDetailCommand => switchToDetailCommand ?? (switchToDetailCommand = new RelayCommand(() => switchToDetailAction?.Invoke()));
    }
}
