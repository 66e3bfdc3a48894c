/*
 * Dialog for picking the hardware type that, when Enter is released, runs the CancelCommand of the
 * bound view model.
 */
namespace Syvilin.Bat.Drop.Views.Helpers.Bat2
{
    using MahApps.Metro.Controls.Dialogs;
    using ReactiveUI;
    using System;
    using System.Windows.Input;
    using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2;

    /// <summary>
    /// THe dialog for selecting the bat2 device
    /// </summary>
    public partial class SelectHwTypeDialog : CustomDialog
    {
        public SelectHwTypeDialog()
        {
            this.InitializeComponent();

            this.KeyUp += this.SelectHwTypeDialog_KeyUp;
        }

        private void SelectHwTypeDialog_KeyUp(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.DataContext is SelectHwTypeDialogViewModel model)
                {
                    // ReactiveCommand.Execute returns an observable that does nothing until
                    // subscribed, so Subscribe is what runs the command; without a
                    // SelectHwTypeDialogViewModel as DataContext, Enter is ignored.
                    model.CancelCommand.Execute().Subscribe();
                }
            }
        }
    }
}
