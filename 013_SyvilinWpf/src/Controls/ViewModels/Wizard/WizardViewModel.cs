/*
 * Base for step-by-step wizards: Step moves between 0 and StepCount - 1 through the Previous and
 * Next commands, and each assignment to Step recomputes the button labels. Next first runs
 * OnValidate and stops on error; on the last step it raises WizardFinished and then runs the close
 * action. On step 0, Previous runs the close action instead, acting as cancel.
 */
using System;
using System.Reactive;
using ReactiveUI;

namespace Syvilin.Wpf.Controls.ViewModels.Wizard
{
    public abstract class WizardViewModel : ErrorValidationViewModel
    {
        public event EventHandler WizardFinished;

        private int step;
        private const string LabelCancel = "Cancel";
        private const string LabelContinue = "Continue";
        private const string LabelBack = "Back";
        private readonly string labelFinish;

        private readonly Action closeWizardAction;
        private int stepCount;
        private string previousLabel;
        private string nextLabel;
        private object contentViewModel;
        private string title;

        protected WizardViewModel(Action closeWizardAction, object contentVm, string title)
        {
            // The title passed in serves both as Title and as the label of the Next button on the
            // last step.
            this.labelFinish = title;
            this.closeWizardAction = closeWizardAction;
            ContentViewModel = contentVm;
            Title = labelFinish;

            CloseCommand = ReactiveCommand.Create(() => { closeWizardAction?.Invoke(); });
            PreviousCommand = ReactiveCommand.Create(GoPrevious);
            NextCommand = ReactiveCommand.Create(GoNext);

            // This runs Update so the labels are filled from the start. StepCount is still 0 here,
            // so Next reads "Continue" until Step is assigned again.
            Step = 0;
        }

        public int Step
        {
            get => step;
            set
            {
                this.RaiseAndSetIfChanged(ref step, value);
                // Update runs on every assignment, even an unchanged one, so re-assigning Step
                // after changing StepCount refreshes the labels.
                Update();
            }
        }

        public int StepCount
        {
            get => stepCount;
            set => this.RaiseAndSetIfChanged(ref stepCount, value);
        }

        public string PreviousLabel
        {
            get => previousLabel;
            set => this.RaiseAndSetIfChanged(ref previousLabel, value);
        }

        public string NextLabel
        {
            get => nextLabel;
            set => this.RaiseAndSetIfChanged(ref nextLabel, value);
        }

        public object ContentViewModel
        {
            get => contentViewModel;
            set => this.RaiseAndSetIfChanged(ref contentViewModel, value);
        }

        public string Title
        {
            get => title;
            set => this.RaiseAndSetIfChanged(ref title, value);
        }

        public ReactiveCommand<Unit, Unit> PreviousCommand { get; }
        public ReactiveCommand<Unit, Unit> NextCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        private void GoNext()
        {
            OnValidate();

            if (IsValidationError)
            {
                return;
            }

            // Example with StepCount 3: Next advances from steps 0 and 1 and finishes on step 2.
            // With StepCount 0 neither branch matches, so Next does nothing.
            if (Step < StepCount - 1)
            {
                Step += 1;
                return;
            }

            if (Step == StepCount - 1)
            {
                // The event is raised before the close action, so its handlers run first.
                Invoke();
                closeWizardAction?.Invoke();
            }
        }

        private void GoPrevious()
        {
            if (Step > 0)
            {
                Step -= 1;
                return;
            }

            if (Step == 0)
            {
                closeWizardAction?.Invoke();
            }
        }

        private void Update()
        {
            PreviousLabel = Step == 0 ? LabelCancel : LabelBack;
            NextLabel = Step == StepCount - 1 ? labelFinish : LabelContinue;
        }

        private void Invoke()
        {
            WizardFinished?.Invoke(this, new EventArgs());
        }
    }
}
