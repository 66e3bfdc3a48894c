/*
 * Error validation view model whose error text is preset to a fixed sample message.
 */
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Wpf.Controls.SampleViewModels
{
    public class SampleErrorValidationViewModel : ErrorValidationViewModel
    {
        public SampleErrorValidationViewModel()
        {
            this.ValidationErrorText = "Test Error Description ...";
        }
    }
}
