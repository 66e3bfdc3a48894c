/*
 * Feedback user control whose code-behind only loads its XAML components.
 */
using System.Windows.Controls;

namespace Syvilin.Bat.Drop.Views.Feedback
{
    /// <summary>
    /// Interaktionslogik für FeedbackView.xaml
    /// </summary>
    public partial class FeedbackView : UserControl
    {
        public FeedbackView()
        {
            InitializeComponent();
        }
    }
}
