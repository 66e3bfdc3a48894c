namespace Syvilin.Bat.Collector.Service_References.Watchers {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Timers;
    using Utilities.Timer;

    /// <summary>
    /// Represents a class that observes a Windows system service and connects or disconnects its clients when the state is changed.
    /// </summary>
    public abstract class SystemServiceWatcher: IDisposable {
        private readonly ViewModels.Services.IServiceBaseViewModel serviceViewModel;
        private readonly Dictionary<string, IServiceCommands> services = new Dictionary<string, IServiceCommands>();
        private readonly ISystemServiceController serviceController;
        private readonly ITimer healthCheckTimer;
        private readonly TimeSpan serviceCheckPeriod = TimeSpan.FromSeconds(3);


        /// <summary>
        /// Initializes a new instance of the <see cref="SystemServiceWatcher"/>.
        /// </summary>
        /// <param name="serviceViewModel">The view model of the watched service that receives its running state.</param>
        /// <param name="serviceController">A <see cref="ISystemServiceController"/> used to control the Windows service.</param>
        /// <param name="timerFactory">An optional factory creating the timer used for the health check.</param>
        protected SystemServiceWatcher(
            ViewModels.Services.IServiceBaseViewModel serviceViewModel,
            ISystemServiceController serviceController,
            Func<ITimer> timerFactory = null
        ) {
            this.serviceViewModel = serviceViewModel;
            this.serviceController = serviceController;
            // Init runs before the timer starts, since every tick queries the controller.
            serviceController.Init(serviceViewModel.ServiceName);

            this.healthCheckTimer = (timerFactory ?? TimerAdapter.Factory)();
            this.healthCheckTimer.AutoReset = true;
            // 3 seconds gives an interval of 3000 ms.
            healthCheckTimer.Interval = this.serviceCheckPeriod.TotalMilliseconds;
            this.healthCheckTimer.Elapsed += (sender, args) => this.ServiceHealthCheck();
            // Ticks can begin before a derived constructor calls AddService; a client added after
            // the service was seen running is not connected until the next start.
            healthCheckTimer.Start();
        }

        /// <summary>
        /// Indicates the service is running if <see langword="true"/>, otherwise <see langword="false"/>.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Registers a client of the watched service.
        /// </summary>
        /// <param name="address">The address to be used to connect to the <see paramref="service"/>.</param>
        /// <param name="service">The <see cref="IServiceCommands"/> that represents a client.</param>
        protected void AddService(string address, IServiceCommands service) {
            // An empty address, a null client or an already registered address is ignored
            // silently; the first registration for an address wins.
            if(string.IsNullOrEmpty(address) || service == null || this.services.ContainsKey(address)) {
                return;
            }

            this.services.Add(address, service);
        }

        /// <summary>
        /// Health check of the service.
        /// </summary>
        private void ServiceHealthCheck() {
            // Elapsed runs on a pool thread every tick; if the previous check is still running,
            // this tick is skipped rather than queued, so checks never overlap.
            if(!Monitor.TryEnter(this.healthCheckTimer)) {
                return;
            }

            try {
                var isRunning = this.serviceController.IsRunning();
                // Only transitions act. IsRunning starts false, so a service already running at
                // startup connects every client on the first check, while one stopped at startup
                // triggers nothing.
                if(this.IsRunning == isRunning) {
                    return;
                }

                this.IsRunning = isRunning;
                this.StateChanged();
            } finally {
                Monitor.Exit(this.healthCheckTimer);
            }
        }

        /// <summary>
        /// Internal function called if the state of the service is changed.
        /// </summary>
        private void StateChanged() {
            this.serviceViewModel.IsRunning = this.IsRunning;
            if(this.IsRunning) {
                foreach(var kvp in this.services) {
                    kvp.Value.Connect(kvp.Key);
                }
            } else {
                foreach(var kvp in this.services) {
                    kvp.Value.Disconnect(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Make this available on derived classes.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            this.serviceController?.Dispose();
            this.healthCheckTimer.Stop();
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
