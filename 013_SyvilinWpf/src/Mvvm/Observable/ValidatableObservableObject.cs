using Syvilin.Wpf.Mvvm.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Syvilin.Wpf.Mvvm.Observable
{
    using Syvilin.Wpf.Properties;

    /// <summary>
    /// Object that implements INotifyPropertyChanged, INotifyDataErrorInfo and IDataErrorInfo and invalidates itself when  
    /// one of its properties is set and or if one of nested properties (INotifiyPropertyChanged or INotifyCollectionChanged)
    /// fires a property, collection or error changed event or is set.
    /// </summary>
    [Serializable]
    public abstract class ValidatableObservableObject : ObservableObject, INotifyDataErrorInfo, IDataErrorInfo
    {
        /// <summary>
        /// Keyed by property name, with "" for results that name no member. A result naming several
        /// members is stored under each of them.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, List<ValidationResult>> errors;
        [NonSerialized]
        private bool hasErrors;

        protected ValidatableObservableObject()
        {
            errors = new Dictionary<string, List<ValidationResult>>();
        }

        [OnDeserialized]
        private void OnDeserializedErrors(StreamingContext context)
        {
            errors ??= new Dictionary<string, List<ValidationResult>>();
        }

        public bool HasErrors 
        { 
            get => hasErrors;
            // Set through SetProperty, so PropertyChanged for HasErrors fires only when the value
            // flips.
            protected set => SetProperty(ref hasErrors, value); 
        }

        [field: NonSerialized]
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// A shared sentinel. The indexer detects "no entry" by reference to it.
        /// </summary>
        private static readonly ValidationResult[] NoErrors = Array.Empty<ValidationResult>();

        public IEnumerable<ValidationResult> GetErrors() => GetErrors(null);

        /// <summary>
        /// A null or empty name returns a new array of all errors, with a result stored under
        /// several names listed once. A named lookup returns the stored list itself, not a copy.
        /// </summary>
        public IEnumerable<ValidationResult> GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return errors.Values.SelectMany(x => x).Distinct().ToArray();
            return errors.TryGetValue(propertyName, out var outErrors) ? outErrors : NoErrors;
        }

        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) => GetErrors(propertyName);

        /// <summary>
        /// Validates all the properties attributes of the current instance.
        /// </summary>
        /// <returns>Returns true only if all Validations succeeds.</returns>
        public virtual bool Validate()
        {
            // Runs attribute validation only. AdditionalValidationRules and child errors are not
            // consulted, and the whole error set is replaced. ErrorsChanged is raised for each
            // property whose entry was replaced.
            var validationResults = new List<ValidationResult>();

            // This is key: TryValidateObject returns all errors on ALL properties.
            Validator.TryValidateObject(this, new ValidationContext(this), validationResults, true);

            if (validationResults.Any())
            {
                var changedNames = errors.Keys.ToList();
                errors.Clear();

                // Iterate over the ValidationResults, adding them to the errors property.
                foreach (var validationResult in validationResults)
                {
                    var propertyNames = validationResult.MemberNames.Any() ? validationResult.MemberNames : new[] { string.Empty };
                    foreach (var propertyName in propertyNames)
                    {
                        if (!errors.ContainsKey(propertyName))
                            errors.Add(propertyName, new List<ValidationResult> { validationResult });
                        else
                            errors[propertyName].Add(validationResult);
                    }
                }

                foreach (var name in changedNames.Union(errors.Keys).ToList())
                    RefreshErrorsChanged(name);

                return false;
            }

            // Nothing stored before and nothing found now, so no event is raised.
            if (!errors.Any()) 
                return true;

            var clearedNames = errors.Keys.ToList();
            errors.Clear();
            foreach (var name in clearedNames)
                RefreshErrorsChanged(name);

            return true;
        }

        /// <summary>
        /// Setter with annotations.
        /// Example of usage where it's called from a Field's  write accessor:
        /// SetPropertyAndValidate(ref isSuscribed, value, nameof(IsSuscribed));
        /// or without the parameter's propertyName:
        /// SetPropertyAndValidate(ref isSuscribed, value);
        /// </summary>
        /// <typeparam name="T">The type of the field being set</typeparam>
        /// <param name="field">The backing field</param>
        /// <param name="value">The new value to be assigned to the field</param>
        /// <param name="propertyName">The name of the field being set</param>
        /// <returns>Returns true if the value is changed, false if the set operation is redunded.</returns>
        [NotifyPropertyChangedInvocator]
        protected virtual bool SetPropertyAndValidate<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            // An explicitly passed null or empty name throws, because errors are keyed by it.
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException(Resources.ArgumentMustBeNotNulAndEmpty);
            // Validation runs only when the value changed. False means either unchanged or
            // invalid.
            return SetProperty(ref field, value, propertyName) && ValidateProperty(value, propertyName);
        }

        /// <summary>
        /// Setter with annotations and a second parameter as a Lambda Expression.
        /// Example of usage where it's called from a Field's  write accessor:
        /// SetPropertyAndValidate(ref isSuscribed, value, () => IsSuscribed);
        /// </summary>
        /// <typeparam name="T">The type of the field being set</typeparam>
        /// <param name="field">The backing field</param>
        /// <param name="value">The new value to be assigned to the field</param>
        /// <param name="expression">Lambda Expression of the field being set</param>
        /// <returns>Returns true if the value is changed, false if the set operation is redunded.</returns>
        [NotifyPropertyChangedInvocator]
        protected virtual bool SetPropertyAndValidate<T>(ref T field, T value, Expression<Func<T>> expression)
        {
            if (expression is null)
                throw new ArgumentNullException(nameof(expression), Resources.ExpressionArgumentIsNull);
            // A non-member body returns false without setting the field.
            return expression.Body is MemberExpression memberExpression && SetPropertyAndValidate(ref field, value, memberExpression.Member.Name);
        }

        /// <summary>
        /// Validator.TryValidateProperty throws if this type has no public property with that name,
        /// or if value does not fit its type.
        /// </summary>
        protected bool ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException(Resources.ArgumentMustBeNotNulAndEmpty);
            }
            var newErrors = new List<ValidationResult>();
            var context = new ValidationContext(this) { MemberName = propertyName };
            Validator.TryValidateProperty(value, context, newErrors);
            // Extra rules are appended after the attribute results and stored together under
            // propertyName.
            newErrors.AddRange(AdditionalValidationRules(value, propertyName));
            if (newErrors.Any())
            {
                errors[propertyName] = newErrors;
                RefreshErrorsChanged(propertyName);
                return false;
            }

            // Clear the error if it exists
            if (!errors.ContainsKey(propertyName) && !errors.Values.Any(errs => errs.Any(item => item.MemberNames.Contains(propertyName))))
            {
                return true;
            }

            // Also removes results in other entries that list this property among their members.
            // For example, a result naming "Start" and "End" is stored under both, so validating
            // "End" cleanly drops it from "Start" too.
            errors.Remove(propertyName);
            List<string> emptyKeys = new List<string>();
            foreach (var e in errors)
            {
                // Emptied keys are collected and removed after the loop, outside the enumeration.
                if (e.Value.RemoveAll(item => item.MemberNames.Contains(propertyName)) != 0)
                {
                    if (e.Value.Count == 0)
                    {
                        emptyKeys.Add(e.Key);
                    }
                    // HasErrors may still count the emptied lists here. The final call after the
                    // removal loop recomputes it.
                    RefreshErrorsChanged(e.Key);
                }
            }
            // remove empty entries
            foreach (var key in emptyKeys)
            {
                errors.Remove(key);
            }

            RefreshErrorsChanged(propertyName);

            return true;
        }

        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            ErrorsChanged?.Invoke(this, e);
        }

        protected void RefreshErrorsChanged([CallerMemberName]string propertyName = "")
        {
            // HasErrors is updated before ErrorsChanged fires, so handlers see the current value.
            HasErrors = errors.Any();
            OnErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Additional validation of a property specified. For example two properties that depends one from another.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected virtual IEnumerable<ValidationResult> AdditionalValidationRules(object value, string propertyName) 
            => Array.Empty<ValidationResult>();

        #region IDataErrorInfo implementation
        /// <summary>
        /// Each message ends with "\n", including the last. A property with no entry yields "".
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var errs = GetErrors(columnName);
                if (!ReferenceEquals(errs, NoErrors))
                {
                    return errs.Aggregate(string.Empty, (current, validationResult) => current + (validationResult.ErrorMessage + "\n"));
                }
                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                var errs = GetErrors(null);
                // GetErrors(null) always returns a new array, so this check never matches. With no
                // errors, the result is still "".
                if (!ReferenceEquals(errs, NoErrors))
                {
                    return errs.Aggregate(string.Empty, (current, validationResult) => current + (validationResult.ErrorMessage + "\n"));
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
