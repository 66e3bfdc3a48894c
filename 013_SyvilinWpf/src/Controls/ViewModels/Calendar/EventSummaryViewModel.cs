/*
 * Exposes a get-only, change-notifying collection of task event view models for a ReactiveUI view.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using Syvilin.Wpf.Controls.Models.Calendar;

namespace Syvilin.Wpf.Controls.ViewModels.Calendar
{
    public class EventSummaryViewModel : ReactiveObject
    {
        public ObservableCollection<TaskEventViewModel> Events { get; }
    }
}
