/*
 * Wraps a WPF Frame behind INavigationService, passing navigation calls to it and re-raising its
 * Navigated and NavigationFailed events. Unless a frame is assigned, one is created on first use
 * with its navigation bar hidden. Assigning a frame moves the event subscriptions from the old
 * frame to the new one, so listeners never subscribe to a frame directly.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using Syvilin.Wpf.Controls.SampleViewModels;

namespace Syvilin.Wpf.Controls.Models.Navigation
{
    public class NavigationServiceEx : INavigationService
    {
        private Frame frame;

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public Frame Frame
        {
            get
            {
                // The lazily built frame is not passed through the setter, so it is subscribed
                // here.
                if (this.frame == null)
                {
                    this.frame = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
                    this.RegisterFrameEvents();
                }

                return this.frame;
            }

            set
            {
                // Unsubscribing first stops the old frame from still raising events through this
                // service. Assigning null leaves no frame until the getter builds a fresh one.
                this.UnregisterFrameEvents();
                this.frame = value;
                this.RegisterFrameEvents();
            }
        }

        public bool CanGoBack => this.Frame.CanGoBack;

        public bool CanGoForward => this.Frame.CanGoForward;

        public Uri CurrentSource => this.Frame.CurrentSource;

        public void GoBack() => this.Frame.GoBack();

        public void GoForward() => this.Frame.GoForward();

        public bool Navigate(Uri pageUri, object extraData = null)
        {
            // Asking for the page already shown returns false without calling Frame.Navigate.
            return this.Frame.CurrentSource != pageUri ? this.Frame.Navigate(pageUri, extraData) : false;
        }

        public void ClearHistory()
        {
            // Removes back entries one at a time until none remain. Forward entries are left
            // alone.
            while (this.Frame.CanGoBack)
            {
                this.Frame.NavigationService.RemoveBackEntry();
            }
        }

        private void RegisterFrameEvents()
        {
            if (this.frame != null)
            {
                this.frame.Navigated += this.FrameNavigated;
                this.frame.NavigationFailed += this.FrameNavigationFailed;
            }
        }

        private void UnregisterFrameEvents()
        {
            if (this.frame != null)
            {
                this.frame.Navigated -= this.FrameNavigated;
                this.frame.NavigationFailed -= this.FrameNavigationFailed;
            }
        }

        private void FrameNavigationFailed(object sender, NavigationFailedEventArgs e) =>
            NavigationFailed?.Invoke(sender, e);

        private void FrameNavigated(object sender, NavigationEventArgs e) =>
            Navigated?.Invoke(sender, e);
    }
}
