/*
 * View model for a feedback bar menu entry that exposes one stock icon, which is fixed when the
 * object is built.
 */
using Syvilin.Wpf.Mvvm.Observable;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.ViewModels.Feedback
{
    public class FeedbackBarMenuViewModel : ObservableObject
    {
        #region Constructors

        public FeedbackBarMenuViewModel(StockIcon icon)
        {
            Icon = icon;
        }

        #endregion

        public StockIcon Icon { get; private set; }
    }
}
