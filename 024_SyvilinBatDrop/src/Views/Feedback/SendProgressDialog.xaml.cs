/*
 * MahApps custom dialog whose code-behind only initializes the components declared in its XAML.
 */
using MahApps.Metro.Controls.Dialogs;

namespace Syvilin.Bat.Drop.Views.Feedback
{
    /// <summary>
    /// Interaction logic for SendProgressDialog.xaml
    /// </summary>
    public partial class SendProgressDialog : CustomDialog
    {
        public SendProgressDialog()
        {
            InitializeComponent();
        }
    }
}
