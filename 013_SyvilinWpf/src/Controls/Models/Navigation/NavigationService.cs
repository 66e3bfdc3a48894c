namespace Syvilin.Wpf.Controls.Models.Navigation
{
    /// <summary>
    /// The frame navigation service under the name the page-set navigation
    /// (StandardNavigationViewModel) and its callers take.
    /// </summary>
    public class NavigationService : NavigationServiceEx
    {
    }
}
