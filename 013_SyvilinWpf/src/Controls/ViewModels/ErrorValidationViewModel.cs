/*
 * Base class for view models that report validation failures. Derived classes call SetError with
 * one message or a list, which fills ValidationErrorText and sets IsValidationError, and they
 * override OnValidate, whose base version clears the flag. Both properties raise PropertyChanged,
 * so a view can bind to them directly. SetProperty gives derived classes a setter that reports
 * whether a value changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ReactiveUI;

namespace Syvilin.Wpf.Controls.ViewModels
{
    public abstract class ErrorValidationViewModel : ReactiveObject
    {
        private const string DefaultError = "Unknown error";
        private bool isValidationError = false;
        private string validationErrorText;

        public bool IsValidationError
        {
            get { return isValidationError; }
            set { this.RaiseAndSetIfChanged(ref isValidationError, value); }
        }

        public string ValidationErrorText
        {
            get { return validationErrorText; }
            set { this.RaiseAndSetIfChanged(ref validationErrorText, value); }
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value differs; true when it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Comparing first is what lets the method return false for an unchanged value;
            // RaiseAndSetIfChanged then does the assignment and the notification.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            this.RaiseAndSetIfChanged(ref field, value, propertyName);
            return true;
        }

        protected void SetError(string message)
        {
            // Null or empty text falls back to the default message, so this overload never sets
            // the flag without text.
            ValidationErrorText = string.IsNullOrEmpty(message) ? DefaultError : message;
            IsValidationError = true;
        }

        protected void SetError(IEnumerable<string> messages)
        {
            // A null or empty list gets the default message. Otherwise the messages are joined
            // with newlines, e.g. ["Name required", "Age invalid"] gives two lines and no trailing
            // newline.
            if (messages == null || messages.Any() == false)
            {
                ValidationErrorText = DefaultError;
            }
            else
            {
                ValidationErrorText = "";
                var count = messages.Count();
                var builder = new StringBuilder();
                builder.Append(ValidationErrorText);
                for (int i = 0; i < count; i++)
                {
                    builder.Append(messages.ElementAt(i));
                    if (i + 1 < count)
                    {
                        builder.Append("\n");
                    }
                }

                ValidationErrorText = builder.ToString();
            }

            IsValidationError = true;
        }

        protected virtual void OnValidate()
        {
            // The base check passes everything: it clears the flag and resets the text to the
            // default. WizardViewModel.GoNext calls this and moves on only when the flag stays
            // false, so any blocking must come from an override that calls SetError.
            ValidationErrorText = DefaultError;
            IsValidationError = false;
        }
    }
}
