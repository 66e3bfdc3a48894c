namespace Syvilin.Wpf.Controls.Views.Navigation
{
    /// <summary>
    /// What the navigation view tells its view model when a menu entry is picked.
    /// </summary>
    public interface INavigationChanged
    {
        void SelectionChanged(int index, bool isOptional);
    }
}
