using Syvilin.Wpf.Mvvm.Annotations;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Syvilin.Wpf.Mvvm.Observable
{
    using Syvilin.Wpf.Properties;

    /// <summary>
    /// The event is marked NonSerialized so subscribers are not serialized along with the object.
    /// </summary>
    [Serializable]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Frame 2 is the caller of SetProperty or RefreshPropertyChanged, normally the property
        /// setter, whose "set_Name" becomes "Name". This holds only when that method is called
        /// directly from the setter. An extra call layer or an inlined frame yields a different
        /// name.
        /// </summary>
        protected static string GetCallerName()
        {
            return new StackTrace().GetFrame(2).GetMethod().Name.Replace("set_", string.Empty, StringComparison.InvariantCulture);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setter with annotations.
        /// Example of usage where it's called from a Field's  write accessor:
        /// SetProperty(ref isSuscribed, value, nameof(IsSuscribed));
        /// or without the parameter's propertyName:
        /// SetProperty(ref isSuscribed, value);
        /// </summary>
        /// <typeparam name="T">The type of the field being set</typeparam>
        /// <param name="field">The backing field</param>
        /// <param name="value">The new value to be assigned to the field</param>
        /// <param name="propertyName">The name of the field being set</param>
        /// <returns>Returns true if the value is changed, false if the set operation is redunded.</returns>
        [NotifyPropertyChangedInvocator]
        protected virtual bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Static Equals handles null on either side. When the values are equal, no event is
            // raised and false is returned.
            if (Equals(field, value))
                return false;
            field = value;
            // Reached only when null is passed explicitly, since CallerMemberName fills the name
            // otherwise.
            if (propertyName is null) propertyName = GetCallerName();
            RefreshPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Setter with annotations and a second parameter as a Lambda Expression.
        /// Example of usage where it's called from a Field's  write accessor:
        /// SetProperty(ref isSuscribed, value, () => IsSuscribed);
        /// </summary>
        /// <typeparam name="T">The type of the field being set</typeparam>
        /// <param name="field">The backing field</param>
        /// <param name="value">The new value to be assigned to the field</param>
        /// <param name="expression">Lambda Expression of the field being set</param>
        /// <returns>Returns true if the value is changed, false if the set operation is redunded.</returns>
        [NotifyPropertyChangedInvocator]
        protected virtual bool SetProperty<T>(ref T field, T value, Expression<Func<T>> expression)
        {
            if (expression is null)
                throw new ArgumentNullException(nameof(expression), Resources.ExpressionArgumentIsNull);
            // The body must be a member access such as () => Name. A method call or any other
            // expression throws.
            if (!(expression.Body is MemberExpression memberExpression))
                throw new ArgumentException(Resources.ExpressionArgumentTypeError, nameof(expression));
            return SetProperty(ref field, value, propertyName: memberExpression.Member.Name);
        }

        /// <summary>
        /// "Refresh" method with annotations and a parameter of type LambdaExpression.
        /// Example of usage from a Property:
        /// RefreshPropertyChanged(() => IsSuscribed);
        /// </summary>
        /// <typeparam name="T">The property type</typeparam>
        /// <param name="expression"></param>
        [NotifyPropertyChangedInvocator]
        protected void RefreshPropertyChanged<T>(Expression<Func<T>> expression)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression), Resources.ExpressionArgumentIsNull);
            if (!(expression.Body is MemberExpression memberExpression))
                throw new ArgumentException(Resources.ExpressionArgumentTypeError, nameof(expression));
            RefreshPropertyChanged(memberExpression.Member.Name);
        }

        /// <summary>
        /// "Refresh" method with annotations and a parameter of type string.
        /// With or without a parameter propertyName.
        /// Example of usage where it's called from a Property:
        /// RefreshPropertyChanged(nameof(IsSuscribed));
        /// or without the parameter's propertyName:
        /// RefreshPropertyChanged();
        /// </summary>
        /// <param name="propertyName"></param>
        [NotifyPropertyChangedInvocator]
        protected void RefreshPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName is null) propertyName = GetCallerName();
            RefreshPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Refreshes the values of properties in the source and target.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void RefreshPropertyChanged(PropertyChangedEventArgs e)
        {
            // Overrides must call base, or PropertyChanged is never raised.
            PropertyChanged?.Invoke(this, e);
        }
    }
}
