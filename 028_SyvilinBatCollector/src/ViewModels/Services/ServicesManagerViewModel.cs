/*
 * Watches a set of service view models and re-raises a change to any one's IsRunning flag as
 * ServiceRunningChanged, passing that service as the argument. IsAnyServiceRunning is computed on
 * each read and raises no change notification of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Services
{
    public class ServicesManagerViewModel : ObservableObject
    {
        #region Fields
        private readonly IEnumerable<ServiceBaseViewModel> services;
        #endregion

        public ServicesManagerViewModel(IEnumerable<ServiceBaseViewModel> services)
        {
            this.services = services;

            // With no services given, nothing is subscribed.
            if (services is null)
            {
                return;
            }

            foreach (ServiceBaseViewModel service in services)
            {
                service.PropertyChanged += Service_PropertyChanged;
            }
        }

        public event EventHandler<IServiceBaseViewModel> ServiceRunningChanged;

        private void Service_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is ServiceBaseViewModel serviceVm))
            {
                return;
            }

            // Other property changes on a service are ignored.
            if (e.PropertyName.Equals(nameof(ServiceBaseViewModel.IsRunning)))
            {
                ServiceRunningChanged?.Invoke(this, serviceVm);
            }
        }

        public bool IsAnyServiceRunning => this.services.Any(a => a.IsRunning);
    }
}
