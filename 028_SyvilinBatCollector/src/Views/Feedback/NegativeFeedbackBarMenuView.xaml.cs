using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Feedback
{
    public partial class NegativeFeedbackBarMenuView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public NegativeFeedbackBarMenuView()
        {
            InitializeComponent();
        }
    }
}
