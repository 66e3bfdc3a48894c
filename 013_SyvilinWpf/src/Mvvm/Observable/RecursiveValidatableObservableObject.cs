using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Syvilin.Wpf.Mvvm.Observable
{
    /// <summary>
    /// Object that implements INotifyPropertyChanged and IDataErrorInfo that invalidates itself and 
    /// dependant objects when one of its properties is set and 
    /// or if one of nested properties (INotifiyPropertyChanged or INotifyCollectionChanged)
    /// fires a property, collection or error changed event or is set.
    /// </summary>
    public abstract class RecursiveValidatableObservableObject : ValidatableObservableObject
    {
        /// <summary>
        /// Keyed by this object's property name. Holds the errors last reported by the nested
        /// object in that property. Entries are replaced on each report and removed when the
        /// property gets another value.
        /// </summary>
        [NonSerialized] private readonly Dictionary<string, List<ValidationResult>> childErrors;

        protected RecursiveValidatableObservableObject()
        {
            childErrors = new Dictionary<string, List<ValidationResult>>();
        }

        /// <summary>
        /// A collection gets only CollectionChanged, and its items their own listeners, and returns
        /// early, so its own PropertyChanged and ErrorsChanged are not hooked.
        /// </summary>
        private void AddNestedPropertyListener(object value)
        {
            if (value is INotifyCollectionChanged observableCollection)
            {
                observableCollection.CollectionChanged += NestedCollectionChanged;
                foreach (var item in (IEnumerable)value)
                    AddNestedPropertyListener(item);
                return;
            }

            if (value is INotifyPropertyChanged notifyPropertyChanged)
                notifyPropertyChanged.PropertyChanged += NestedPropertyChanged;

            if (value is INotifyDataErrorInfo notifyDataErrorInfo)
                notifyDataErrorInfo.ErrorsChanged += NestedErrorsChanged;
        }

        /// <summary>
        /// A null value matches no pattern and does nothing. Removing a handler that was never
        /// attached is a no-op.
        /// </summary>
        private void RemoveNestedPropertyListener(object value)
        {
            if (value is INotifyCollectionChanged observableCollection)
            {
                observableCollection.CollectionChanged -= NestedCollectionChanged;
                foreach (var item in (IEnumerable)value)
                    RemoveNestedPropertyListener(item);
            }
            else
            {
                if (value is INotifyPropertyChanged notifyPropertyChanged)
                    notifyPropertyChanged.PropertyChanged -= NestedPropertyChanged;
            }

            if (value is INotifyDataErrorInfo notifyDataErrorInfo)
                notifyDataErrorInfo.ErrorsChanged -= NestedErrorsChanged;
        }

        protected override bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The old value is unhooked, the errors its object reported dropped, and the new value
            // hooked only after the base setter reports a change.
            var oldValue = field;

            if (!base.SetProperty(ref field, value, propertyName))
                return false;

            RemoveNestedPropertyListener(oldValue);
            childErrors.Remove(propertyName);
             AddNestedPropertyListener(value);

            return true;
        }

        protected override bool SetPropertyAndValidate<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            var oldValue = field;

            if (!base.SetPropertyAndValidate(ref field, value, propertyName))
                return false;

            RemoveNestedPropertyListener(oldValue);
            AddNestedPropertyListener(value);

            return true;
        }

        /// <summary>
        /// Raises PropertyChanged for the property holding sender. Failing that, it raises it for
        /// the first generic collection property that contains sender. Every public property getter
        /// may run on each call.
        /// </summary>
        private void NestedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var properties = GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            // Indexers are skipped because GetValue would need index arguments. Values are
            // compared by reference.
            var propertyName = properties.FirstOrDefault(pi => pi.GetIndexParameters().Length == 0 && pi.GetValue(this) == sender);

            // If source is current property
            if (propertyName != null)
                RefreshPropertyChanged(propertyName.Name);
            // else check property collection
            else
                foreach (var propInfo in properties)
                {
                    // search for the class property
                    var propertyClass = GetType().GetProperty(propInfo.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

                    // is it a generic property?
                    var firstOrDefault = propertyClass.PropertyType.GetGenericArguments().FirstOrDefault();
                    // and if it's a generic of the sender type? 
                    if (firstOrDefault == null || firstOrDefault.FullName != sender.GetType().ToString()) continue;

                    // get the collection and check if requested is, indeed, in
                    var collection = propertyClass.GetGetMethod().Invoke(this, null);

                    // The property type's first generic argument must equal sender's exact runtime
                    // type, so items of a derived type do not match.
                    var objCol = (IEnumerable)collection;
                    // True means no item is sender by reference, so this property is skipped.
                    var find = objCol.Cast<object>().All(item => item != sender);
                    if (find) continue;

                    // notify property changed
                    RefreshPropertyChanged(propInfo.Name);
                    // Only the first collection containing sender is notified.
                    break;
                }
        }

        /// <summary>
        /// Add, Remove, Replace and Reset change listeners. Move changes none.
        /// </summary>
        private void NestedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems) 
                        AddNestedPropertyListener(item);

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems) 
                        RemoveNestedPropertyListener(item);

                    break;

                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in e.OldItems)
                        RemoveNestedPropertyListener(item);
                    foreach (var item in e.NewItems)
                        AddNestedPropertyListener(item);

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset raised by Clear carries no OldItems, so nothing is unhooked then.
                    if (e.OldItems is null)
                        break;
                    foreach (var item in e.OldItems)
                        RemoveNestedPropertyListener(item);
                    break;
            }
            // The arguments are not read. Sender is the collection, so the property holding it is
            // refreshed.
            NestedPropertyChanged(sender, null);
        }

        /// <summary>
        /// Only objects held directly in a property are handled. Collection items also reach here,
        /// find no property and are ignored.
        /// </summary>
        private void NestedErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            var pi = GetType().GetProperties().FirstOrDefault(property => property.GetIndexParameters().Length == 0 && property.GetValue(this) == sender);

            if (pi == null)
                return;

            // All the child's errors are kept, not only those of the property that changed. Only
            // ValidationResult entries are kept. Other error objects from the child are dropped.
            var errs = ((INotifyDataErrorInfo)sender).GetErrors(null).OfType<ValidationResult>();

            var validationResults = errs as IList<ValidationResult> ?? errs.ToList();

            childErrors[pi.Name] = validationResults.ToList();

            // Revalidates the holding property with the child as its value.
            // AdditionalValidationRules then merges the stored child errors into this object's
            // errors.
            ValidateProperty(sender, pi.Name);
        }

        /// <summary>
        /// Once a property has an entry, even an empty one, the child's errors replace the base
        /// rules for that property.
        /// </summary>
        protected override IEnumerable<ValidationResult> AdditionalValidationRules(object value, string propertyName)
        {
            if (!childErrors.ContainsKey(propertyName))
                return base.AdditionalValidationRules(value, propertyName);

            return childErrors[propertyName];
        }
    }
}
