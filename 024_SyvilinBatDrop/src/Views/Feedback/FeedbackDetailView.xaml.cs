/*
 * User control that, once loaded, gives logical focus within itself to the contentText element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syvilin.Bat.Drop.Views.Feedback
{
    /// <summary>
    /// Interaction logic for FeedbackDetailView.xaml
    /// </summary>
    public partial class FeedbackDetailView : UserControl
    {
        public FeedbackDetailView()
        {
            InitializeComponent();

            Loaded += FeedbackDetailView_Loaded;
        }

        private void FeedbackDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded event, because the handler is never removed, so focus returns
            // to contentText each time the view is loaded again.
            FocusManager.SetFocusedElement(this, contentText);
        }
    }
}
