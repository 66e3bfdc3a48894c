using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Windows.Input;
using Communication.Contract.Wcf.DataContracts;
using Settings.Core;
using Syvilin.Bat.Collector.Models.Watcher;
using Syvilin.Bat.Collector.Service_References.WebApi;
using Syvilin.Bat.Collector.ViewModels.Services;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Mvvm.Observable;
using Utilities.Timer;

namespace Syvilin.Bat.Collector.ViewModels.Cloud
{
    /// <summary>
    /// The cloud login: sends the user's login and the cloud's addresses to the service, which logs in; reads
    /// the service's connection every 3 s and tells when it is logged in or not. The locations come from the
    /// service too.
    /// </summary>
    public class CloudConnectionViewModel : ObservableObject, IConnectionWatcher
    {
        private readonly IWebApiCommands commands;
        private readonly Action successLoginAction;
        private readonly ITimer refreshTimer;
        private bool isConnected;
        private string userName;
        private string refreshToken;
        private string batApi;
        private string sensorsApi;
        private IEnumerable<global::Bat.Api.Models.Location> locations;
        private ICommand loginCommand;
        private ICommand logoutCommand;
        private ICommand getLocationsCommand;

        public CloudConnectionViewModel(IWebApiCommands commands, SystemInfo systemInfo, Action successLoginAction,
            ServicesManagerViewModel servicesManager, Func<ITimer> timerFactory = null)
        {
            this.commands = commands;
            this.successLoginAction = successLoginAction;
            SystemInfo = systemInfo;
            userName = systemInfo.LoggedUserName;

            // Locations are taken from every answer the service gives, whoever asked for them.
            commands.LocationsRead += (sender, read) => Locations = read;
            // A service that starts tells its connection; one that stops leaves none.
            servicesManager.ServiceRunningChanged += (sender, service) =>
            {
                if (service.IsRunning)
                    commands.GetExistingConnectionsRequest();
                // Refresh runs on a stop too, and the connection asked for on a start comes later,
                // so the timer's next tick catches it.
                Refresh();
            };

            // Polls every 3000 ms from construction on, so a change of login shows at most one
            // tick late.
            refreshTimer = (timerFactory ?? TimerAdapter.Factory)();
            refreshTimer.AutoReset = true;
            refreshTimer.Interval = TimeSpan.FromSeconds(3).TotalMilliseconds;
            refreshTimer.Elapsed += (sender, e) => Refresh();
            refreshTimer.Start();
        }

        public event EventHandler<bool> CloudConnectionChanged;

        public SystemInfo SystemInfo { get; }

        public bool IsConnected
        {
            get => isConnected;
            private set => SetProperty(ref isConnected, value);
        }

        public string UserName
        {
            get => userName;
            set => SetProperty(ref userName, value);
        }

        public string RefreshToken
        {
            get => refreshToken;
            set => SetProperty(ref refreshToken, value);
        }

        public string BatApi
        {
            get => batApi;
            // Login stays disabled until both addresses are given, so a change has to make it
            // re-check CanExecute.
            set { if (SetProperty(ref batApi, value)) ((RelayCommand)LoginCommand).RefreshCanExecuteChanged(); }
        }

        public string SensorsApi
        {
            get => sensorsApi;
            set { if (SetProperty(ref sensorsApi, value)) ((RelayCommand)LoginCommand).RefreshCanExecuteChanged(); }
        }

        public IEnumerable<global::Bat.Api.Models.Location> Locations
        {
            get => locations;
            private set => SetProperty(ref locations, value);
        }

        public ICommand LoginCommand => loginCommand ?? (loginCommand = new RelayCommand(
            () => Send(new Login { UserName = UserName, RefreshToken = RefreshToken }),
            () => !string.IsNullOrEmpty(BatApi) && !string.IsNullOrEmpty(SensorsApi)));

        /// <summary>
        /// Logs in without tokens, which leaves the service logged out.
        /// </summary>
        public ICommand LogoutCommand => logoutCommand ?? (logoutCommand = new RelayCommand(
            () =>
            {
                // Guarded like LoginCommand, because Send builds a Url from each address.
                if (!string.IsNullOrEmpty(BatApi) && !string.IsNullOrEmpty(SensorsApi))
                    Send(new Login { UserName = UserName });
            }));

        public ICommand GetLocationsCommand => getLocationsCommand ?? (getLocationsCommand = new RelayCommand(() => commands.GetLocationsRequest()));

        private void Send(Login login)
        {
            commands.ChangeServerConnection(new WebApiConnectionInfo { Login = login, BatApi = new Url(BatApi), SensorsApi = new Url(SensorsApi) });
        }

        /// <summary>
        /// Takes the service's last connection; a change of its login state is told.
        /// </summary>
        private void Refresh()
        {
            var info = commands.GetConnectionInfo();
            if (info != null)
            {
                // The service's addresses fill in only fields that are still null, so an address
                // the user typed is kept.
                BatApi = BatApi ?? info.BatApi?.Value;
                SensorsApi = SensorsApi ?? info.SensorsApi?.Value;
            }

            // No connection at all counts as logged out.
            var logged = info != null && info.Logged.IsLogged();
            // Only a change is raised, so successLoginAction runs once for each switch to logged
            // in, not every 3 s.
            if (logged == IsConnected)
                return;
            IsConnected = logged;
            CloudConnectionChanged?.Invoke(this, logged);
            if (logged)
                successLoginAction?.Invoke();
        }
    }
}
