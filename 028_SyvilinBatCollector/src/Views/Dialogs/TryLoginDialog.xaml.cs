using System;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;

namespace Syvilin.Bat.Collector.Views.Dialogs
{
    /// <summary>
    /// The cloud login dialog: the cloud connection page and a cancel button.
    /// </summary>
    public partial class TryLoginDialog : CustomDialog
    {
        public TryLoginDialog()
        {
            InitializeComponent();
        }

        public event EventHandler Cancelled;

        private void Cancel_Click(object sender, RoutedEventArgs e) => Cancelled?.Invoke(this, EventArgs.Empty);
    }
}
