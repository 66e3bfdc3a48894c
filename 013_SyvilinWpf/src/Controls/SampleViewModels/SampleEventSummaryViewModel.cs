/*
 * Event summary view model subclass that adds nothing; its constructor changes no base state.
 */
using Syvilin.Wpf.Controls.Models.Calendar;
using Syvilin.Wpf.Controls.ViewModels.Calendar;

namespace Syvilin.Wpf.Controls.SampleViewModels
{
    public class SampleEventSummaryViewModel : EventSummaryViewModel
    {
        public SampleEventSummaryViewModel()
        {

        }
    }
}
