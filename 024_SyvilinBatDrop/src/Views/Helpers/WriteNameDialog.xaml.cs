/*
 * Name entry dialog whose Enter key runs CancelCommand on the EnterNameDialogViewModel it is bound
 * to.
 */
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using System;
using System.Reactive;
using System.Windows.Input;
using Syvilin.Bat.Drop.ViewModels.Helpers;

namespace Syvilin.Bat.Drop.Views.Helpers
{
    /// <summary>
    /// Interaction logic for WriteNameDialog.xaml
    /// </summary>
    public partial class WriteNameDialog : CustomDialog
    {
        public WriteNameDialog()
        {
            InitializeComponent();
 
            KeyUp += WriteNameDialog_KeyUp;
        }

        private void WriteNameDialog_KeyUp(object sender, KeyEventArgs e)
        {
            // event enter
            if (e.Key == Key.Enter)
            {
                if (DataContext is EnterNameDialogViewModel enterNameDialogViewModel)
                {
                    // Subscribe is what starts the command, since Execute alone only builds an
                    // observable; Enter does nothing when the DataContext is null or of another
                    // type.
                    enterNameDialogViewModel.CancelCommand.Execute().Subscribe();
                }
            }         
        }
    }
}
