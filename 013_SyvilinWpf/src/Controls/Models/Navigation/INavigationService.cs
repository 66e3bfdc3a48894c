using System;
using System.Windows.Navigation;

namespace Syvilin.Wpf.Controls.Models.Navigation
{
    /// <summary>
    /// Page navigation of the main window.
    /// </summary>
    public interface INavigationService
    {
        event NavigatedEventHandler Navigated;

        bool CanGoBack { get; }

        void GoBack();

        bool Navigate(Uri pageUri, object extraData = null);

        void ClearHistory();
    }
}
