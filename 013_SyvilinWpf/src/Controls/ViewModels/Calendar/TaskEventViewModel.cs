/*
 * Holds one calendar task event as ReactiveUI properties: title, description, start and end hour,
 * timestamp and event type. Every setter goes through RaiseAndSetIfChanged, which stores the value
 * and raises change notifications only when the new value differs from the current one. This way,
 * bindings and observers see each real change once and nothing on a repeated assignment.
 */
using System;
using ReactiveUI;
using Syvilin.Wpf.Controls.Models.Calendar;

namespace Syvilin.Wpf.Controls.ViewModels.Calendar
{
	public class TaskEventViewModel : ReactiveObject
    {
        private string title;

        private string description;

        private int startHour;

        private int endHour;

        private DateTime timeStamp;

        private EventType type;

        public string Title
        {
            get
            { 
                return this.title;
            }
            set
            { 
                this.RaiseAndSetIfChanged(ref this.title, value);
            }
        }

        public string Description
        {
            get
            { 
                return this.description;
            }
            set
            { 
                this.RaiseAndSetIfChanged(ref this.description, value);
            }
        }

        /// <summary>
        /// No range is checked here, and EndHour is not compared with StartHour, so any int is
        /// stored.
        /// </summary>
        public int StartHour
        {
            get
            { 
                return this.startHour;
            }
            set
            { 
                this.RaiseAndSetIfChanged(ref this.startHour, value);
            }
        }

        public int EndHour
        {
            get
            { 
                return this.endHour;
            }
            set
            { 
                this.RaiseAndSetIfChanged(ref this.endHour, value);
            }
        }

        /// <summary>
        /// Stored exactly as given, with no change to its kind or time zone.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            { 
                return this.timeStamp;
            }
            set
            { 
                this.RaiseAndSetIfChanged(ref this.timeStamp, value);
            }
        }

        public EventType Type
        {
            get
            { 
                return this.type;
            }
            set
            { 
                this.RaiseAndSetIfChanged(ref this.type, value);
            }
        }
    }
}
