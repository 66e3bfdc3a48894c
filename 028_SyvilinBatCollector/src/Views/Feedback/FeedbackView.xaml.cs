using System.Windows.Controls;

namespace Syvilin.Bat.Collector.Views.Feedback
{
    public partial class FeedbackView : UserControl
    {
        /// <summary>
        /// Loads the control's XAML; it has no other logic.
        /// </summary>
        public FeedbackView()
        {
            InitializeComponent();
        }
    }
}
