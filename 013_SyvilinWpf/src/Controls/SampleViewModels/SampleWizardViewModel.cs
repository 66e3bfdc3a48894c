/*
 * Wizard view model built with its first two base arguments null and the title "Some Title".
 */
using Syvilin.Wpf.Controls.ViewModels.Wizard;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Wpf.Controls.SampleViewModels
{
    public class SampleWizardViewModel : WizardViewModel
    {
        public SampleWizardViewModel()
            : base(null,
                  null,
                  "Some Title")
        {
        }
    }
}
